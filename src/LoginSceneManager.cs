using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using System;

public class LoginSceneManager : MonoBehaviour {
	
	string userName;
	Texture userTexture;
	int gameScore;
	int highScore;
	string friendID;
	bool haveUserPicture;
	int profileRetries;

	public UIButton facebookButton;
	public UITexture myTexture;

	
	bool isTest =false;
	
	LoadingState loadingState;
	
	static FacebookDelegate hi;
	
	/// <summary>
	/// One response to this path carries the user's id and first name plus up to 100 friends and
	/// 100 invitable friends, each with a 128x128 picture, and APICallback parses both the profile
	/// and the friends from that same text.
	/// </summary>
	string meQueryString = "/v2.0/me?fields=id,first_name" +
		",friends.limit(100).fields(first_name,id,picture.width(128).height(128))" +
		",invitable_friends.limit(100).fields(first_name,id,picture.width(128).height(128))";
	
	
	/// <summary>
	/// These fields are static, so the parsed profile, friends, scores and picture cache outlive
	/// this component and are shared by every instance; friendImages is keyed by user id.
	/// </summary>
	static Texture friendTexture = null;
	static List<object> friends = null;
	static Dictionary<string, string> profile = null;
	static List<object> scores = null;
	static Dictionary<string, Texture> friendImages = new Dictionary<string, Texture>();

	string myQ = "/me/invitable_friends";

	/// <summary>
	/// WAITING_FOR_INIT is the default value of loadingState until SetInit assigns it.
	/// </summary>
	enum LoadingState {
		WAITING_FOR_INIT,
		WAITING_FOR_INITIAL_PLAYER_DATA,
		DONE
	};
	
	void Awake() {
		// SetInit runs when the SDK finishes initializing; OnHideUnity runs when the SDK reports
		// the game shown or hidden.
		FB.Init(SetInit, OnHideUnity);
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
		// Repeated every frame while logged in, so the picture appears on myTexture as soon as
		// MyPictureCallback stores userTexture.
		if (FB.IsLoggedIn) {
			facebookButton.enabled = false;

			if(userTexture != null) {
				myTexture.mainTexture = userTexture;
			}
		}
	}
	
	
	
	/// <summary>
	/// When logged out, this logs in with the listed permissions; when already logged in, it
	/// instead posts a score string to /me/scores and only logs the response text.
	/// </summary>
	private void FacebookLogIn() {
		
		if (!FB.IsLoggedIn)
		{
			FB.Login("public_profile,user_friends,email,publish_actions", LoginCallback);
			
		}
		else {					
			var scores = new Dictionary<string, string>();
			scores["score"] = "100111111";
			FB.API("/me/scores", Facebook.HttpMethod.POST, (FBResult r) => {
				Util.Log("Result: " + r.Text);
			}, scores);
		}
	}
	
	private void SetInit()
	{
		
		Debug.Log ("SetInit");
		enabled = true; // "enabled" is a property inherited from MonoBehaviour
		// checkIfUserDataReady only advances from WAITING_FOR_INITIAL_PLAYER_DATA, so the profile
		// and picture callbacks must be handled after this state is set below.
		if (FB.IsLoggedIn)
		{
			Debug.Log("Already logged in");
			OnLoggedIn();
			loadingState = LoadingState.WAITING_FOR_INITIAL_PLAYER_DATA;
			
		} else {
			// With no session, loading is marked DONE; a later login through LoginCallback sends
			// the same requests but leaves loadingState at DONE.
			loadingState = LoadingState.DONE;
		}
	}
	
	/// <summary>
	/// Game time is frozen (timeScale 0) while the SDK reports the game hidden and restored to
	/// normal speed (1) when it is shown again.
	/// </summary>
	void OnHideUnity(bool isGameShown)
	{
		Debug.Log ("OnHideUnity");
		if (!isGameShown)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
	}
	
	/// <summary>
	/// The result's content is not inspected; only the session state decides whether the data
	/// requests are sent.
	/// </summary>
	private void LoginCallback(FBResult result)
	{
		
		Debug.Log ("LoginCallback");
		
		if (FB.IsLoggedIn) {
			OnLoggedIn();
		}
	}
	
	
	/// <summary>
	/// The three requests run in parallel and their callbacks can arrive in any order, which is why
	/// readiness is checked from both the profile and the picture callbacks.
	/// </summary>
	void OnLoggedIn() {
		
		Debug.Log("Logged in. ID: " + FB.UserId);
		
		FB.API(meQueryString, Facebook.HttpMethod.GET, APICallback);
		
		LoadPictureAPI(Util.GetPictureURL("me", w:128, h:128), MyPictureCallback); 
		
		QueryScores();
		
	}
	
	/// <summary>
	/// Also called on every level load while logged in, so the static scores list is rebuilt from
	/// scratch each time.
	/// </summary>
	void QueryScores(){
		FB.API("/app/scores?fields=score,user.limit(20)", Facebook.HttpMethod.GET,  ScoresCallback);
	}
	

	
	void APICallback(FBResult result) {
		
		Debug.Log ("APICallback");
		if (result.Error != null) {
			Debug.LogError(result.Error);
			// On error the same request is sent again, up to three times.
			if (profileRetries++ < 3)
				FB.API(meQueryString, Facebook.HttpMethod.GET, APICallback);
			return;
		}
		
		// The same response text is parsed twice: once into the profile dictionary, whose
		// first_name becomes userName, and once into the friends list.
		profile = Util.DeserializeJSONProfile(result.Text);
		
		
		userName = profile["first_name"];

		friends = Util.DeserializeJSONFriends(result.Text);
		

		checkIfUserDataReady();

	}
	
	/// <summary>
	/// A null texture restarts the whole two-step load (URL lookup, then download), and this
	/// repeats for as long as null comes back; a real texture sets haveUserPicture, one of the two
	/// readiness conditions.
	/// </summary>
	void MyPictureCallback(Texture texture) {
		
		Debug.Log ("MyPictureCallback");
		
		#region PICTURE_EMPTY_STRING_BUGFIX
		if (texture == null)
		{
			LoadPictureAPI(Util.GetPictureURL("me", w:128, h:128), MyPictureCallback);
			return;
		}
		#endregion
		
		
		
		userTexture = texture;
		haveUserPicture = true;

		checkIfUserDataReady();
		
	}
	
	/// <summary>
	/// Convert.ToInt32 accepts both the numeric value parsed from JSON and the string that
	/// ScoresCallback writes back, so "250" yields 250.
	/// </summary>
	int getScoreFromEntry(object obj)
	{
		Dictionary<string,object> entry = (Dictionary<string,object>) obj;
		return Convert.ToInt32(entry["score"]);
	}
	
	/// <summary>
	/// Replaces the static scores list: each raw entry is copied in, the local user's entry may be
	/// raised to gameScore, a picture download starts for any user not yet cached, and the list is
	/// sorted at the end.
	/// </summary>
	void ScoresCallback(FBResult result) {
		
		Debug.Log ("ScoresCallback");
		if (result.Error != null) {
			Debug.LogError(result.Error);
			return;
		}
		
		scores = new List<object>();
		List<object> rawScores = Util.DeserializeScores(result.Text);
		
		//Sort the list ourselves. Facebook sorts only when you use the friends.get API, which isn't secure. We just get all scores and sort here
		foreach (object obj in rawScores)
		{
			// Each entry must hold a user dictionary with a string id, otherwise the cast throws
			// and the callback stops partway through.
			Dictionary<string,object> entry = (Dictionary<string,object>) obj;
			Dictionary<string,object> user = (Dictionary<string,object>)entry["user"];
			string userId = (string)user["id"];
			
			if (String.Equals(userId, FB.UserId))
			{
				//Found local user's score!
				int localUserScore = getScoreFromEntry(entry);
				Debug.Log("Local players score on server is " + localUserScore);
				//And write it back in case we just acquired higher score.
				if (localUserScore < gameScore)
				{
					Debug.Log("Locally overriding with just acquired score: " + gameScore);
					localUserScore = gameScore;
				}
				entry["score"] = localUserScore.ToString();
				highScore = localUserScore;
			}
			scores.Add(entry);
			
			// A key is added only when a download returns a texture, so a user whose picture is
			// still pending or came back null is requested again on the next score query.
			if (!friendImages.ContainsKey(userId))
			{
				LoadPictureAPI(Util.GetPictureURL(userId, w:128, h:128), 
					(Texture pictureTexture) => { if (pictureTexture != null) friendImages[userId] = pictureTexture; } );                  
			}
			
		}
		
		// The negated comparison sorts in descending order, so scores 10, 30, 20 become 30, 20,
		// 10.
		scores.Sort(delegate(object firstObj, object secondObj) {
			return -getScoreFromEntry(firstObj).CompareTo(getScoreFromEntry(secondObj));
		});
		
	}
	
	
	void checkIfUserDataReady()
	{
		Debug.Log ("checkIfUserDataReady");
		// Whichever of APICallback and MyPictureCallback arrives second completes loading,
		// provided the state is still WAITING_FOR_INITIAL_PLAYER_DATA.
		if (loadingState == LoadingState.WAITING_FOR_INITIAL_PLAYER_DATA && 
		    haveUserPicture == true && 
		    !String.IsNullOrEmpty(userName)) 
		{
			Debug.Log("user data ready");
			loadingState = LoadingState.DONE;
		}

	}
	
	void OnLevelWasLoaded(int level) {
		Debug.Log("OnLevelWasLoaded");
		Debug.Log("Returned to main menu");
		if (FB.IsLoggedIn) {
			QueryScores();
		}
	}
	
	void OnApplicationFocus(bool hasFocus){
	}
	//=== Friend Smash stuff ===
	
	void onChallengeClicked()
	{
		Debug.Log ("onChallengeClicked");
		// With no score yet or no chosen friend, a general invitation is sent; otherwise friendID
		// is challenged directly, with gameScore in the message and as challenge_score in the
		// request data, e.g. {"challenge_score":42}.
		if (gameScore == 0  || friendID == null)
		{
			FB.AppRequest(message:"Friend Smash is smashing! Check it out.", title:"Play Friend Smash with me!", callback:this.appRequestCallback);

		}
		else
		{
			string[] friendIDs = new string[] { friendID };
			FB.AppRequest(message: "I just smashed you "+gameScore+" times! Can you beat it?", 
			              to: friendIDs, 
			              data: "{\"challenge_score\":"+gameScore+"}", 
			              title: "Friend Smash Challenge!", callback: this.appRequestCallback);
		}
		
	}	
	/// <summary>
	/// Only logs the outcome: a response that is not a JSON object is ignored, and the "cancelled"
	/// key is checked before "request".
	/// </summary>
	private void appRequestCallback(FBResult result)
	{
		Debug.Log ("appRequestCallback");
		
		if (result != null)
		{
			var responseObject = Json.Deserialize(result.Text) as Dictionary<string, object>;
			if (responseObject == null)
			{
				return;
			}
			object obj = 0;
			if (responseObject.TryGetValue ("cancelled", out obj))
			{
				Debug.Log("Request cancelled");
			}
			else if (responseObject.TryGetValue ("request", out obj))
			{
				Debug.Log("Request sent");
			}
		}

	}

	
	/// <summary>
	/// Writes to the static friendTexture shared by all instances, so the last call wins.
	/// </summary>
	public static void FriendPictureCallback(Texture texture) {
		friendTexture = texture;
	}

	//Only Unity supports loading assets directly from a url
	
	delegate void LoadPictureCallback(Texture texture);
	
	IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback)
	{
		WWW www = new WWW(url);
		yield return www;
		callback(www.texture);
	}
	
	/// <summary>
	/// The url is a Graph API path, not an image. On an API error the callback is never invoked, so
	/// anything waiting on it, such as the readiness check, does not move on.
	/// </summary>
	void LoadPictureAPI(string url, LoadPictureCallback callback)
	{
		FacebookDelegate fn = delegate (FBResult result) { 
			
			if (result.Error != null)
			{
				Debug.LogError(result.Error);
				return;
			}
			
			string pictureUrl = Util.DeserializePictureURLString(result.Text);
			StartCoroutine(LoadPictureEnumerator(pictureUrl, callback)); 
		};
		
		
		FB.API(url, Facebook.HttpMethod.GET, fn);
		
	}
	
	/// <summary>
	/// Skips the Graph API lookup, for callers that already hold a direct image URL.
	/// </summary>
	void LoadPictureURL(string url, LoadPictureCallback callback)
	{
		StartCoroutine(LoadPictureEnumerator(url, callback)); 
	}
}
