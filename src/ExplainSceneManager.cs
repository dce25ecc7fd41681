/*
 * Shows the explanation screen for the stage stored in UserDataManager.currentStage, then loads
 * that stage's game scene. Start sets up sound, resolution, the stage's sprite, its localization
 * keys and the language, and starts waitEx, which lets Update accept a tap after two seconds. The
 * first accepted tap swaps the screen to the stage's full explanation. On the next frame Update
 * reapplies the language and starts StageChange, which loads the game scene one second later. The
 * flags isNextEX, isEx, isbgEx and isLanguagePending carry this sequence from frame to frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExplainSceneManager : MonoBehaviour
{
	public UISceneAudioController sceneAudioController;
	private enum EXPLAINSOUND
	{
		BG
	}
	public Sprite[] gameSprite;
	public Sprite[] gameExSprite;
	public SpriteRenderer currentGameSprite;
	public SpriteRenderer spriteMC;
	public SpriteRenderer spriteBackground;
	public UILocalize descriptionLabel;
	public UILocalize titleLabel;
	public UILocalize titleShadowLabel;

	public UILabel description;
	public UILabel title;
	public UILabel titleShadow;

	  
	private UIAtlas gameAtlas01;
	private UIAtlas gameAtlas02;
	private UIAtlas gameAtlas03;
	
	
	/// <summary>
	/// Stage number read from UserDataManager; it indexes gameSprite and gameExSprite at
	/// currentStage-1 and picks the scene to load, which happens only for 1 to 10.
	/// </summary>
	private int currentStage;
	private string currentStageStr = string.Empty;
	private string currentSystemLanguage1 = string.Empty;
	private string currentSystemLanguage2 = string.Empty;
	private string currentLanguage = string.Empty;
	/// <summary>
	/// isEx means the explanation was just set and Update must start StageChange; isbgEx means the
	/// explanation is showing; isNextEX is set by waitEx and gates taps.
	/// </summary>
	private bool isEx;
	private bool isbgEx;
	private bool isLanguagePending;
	private bool isNextEX;
	void Start(){
		Init();
		StartCoroutine("waitEx");
	}

	void Update () 
	{ 
		if(isLanguagePending){
			isLanguagePending = false;
			Localization.language = currentLanguage;
		}
		// isEx is set by the second tap. Setting the language here makes the labels pick up the
		// GAME_DESC key that was just assigned, and StageChange loads the game one second later.
		// The switches end on the player's language.
		if(isEx){
			Debug.Log("uedate");
			isEx = false;
			isbgEx = true;
			Localization.language = "English";
			Localization.language = "Korean";
			Localization.language = currentLanguage;
			StartCoroutine("StageChange");
		}
		
		// Only the first touch counts, and only when it ends, so one tap acts once.
		if(Input.touchCount>0){
			if(Input.GetTouch(0).phase == TouchPhase.Ended){
				// isNextEX stays false for two seconds after the scene starts and after each
				// explanation switch, so quick taps are ignored.
				if(isNextEX){
					// While the explanation is showing, an accepted tap loads the stage's game
					// without waiting for StageChange.
					if(isbgEx){
						isbgEx = false;
						switch(currentStage){
						case 1:
							Application.LoadLevel("GameSkewer");
							break;
						case 2:
							Application.LoadLevel("EyeTestScene");
							break;
						case 3:
							Application.LoadLevel("GameOdang");
							break;
						case 4:
							Application.LoadLevel("catchRoach");
							break;
						case 5:
							Application.LoadLevel("VirusKill");
							break;
						case 6:
							Application.LoadLevel("FishCutting");
							break;
						case 7:
							Application.LoadLevel("ColoredPaperScene");
							break;
						case 8:
							Application.LoadLevel("MarbleScene");
							break;
						case 9:
							Application.LoadLevel("matchAction");
							break;
						case 10:
							Application.LoadLevel("CafeScene");
							break;
						}
					}
					// Shows the full explanation: clears isNextEX and restarts waitEx, hides the
					// title, swaps the background to gameExSprite[currentStage-1] and sets the
					// description key, e.g. GameDesc06 for stage 6, though stage 6 hides that
					// label.
					if(!isEx){
						isNextEX = false;
						StartCoroutine("waitEx");
						titleLabel.gameObject.SetActive(false);
						titleShadowLabel.gameObject.SetActive(false);
						Debug.Log("gmae_ex_"+currentStageStr);
						spriteBackground.sprite = gameExSprite[currentStage-1];
						spriteMC.enabled = false;
						currentGameSprite.enabled = false;
						descriptionLabel.key = Constants.GAME_DESC+currentStageStr;
						if(currentStage == 6){
							descriptionLabel.gameObject.SetActive(false);
						}
						isEx=true;
					}
				}
			}
		}
	}

	private void Init(){
		PlayBGSound((int)EXPLAINSOUND.BG);
		InitAtlas();
		Screen.SetResolution (720, 1280, true);
		SetStage();
		InitLanguage();
	}
	private void InitAtlas(){
		gameAtlas01 = Resources.Load("Images/2D_Images/game_ex/game_ex_01Atlas", typeof(UIAtlas)) as UIAtlas;
		gameAtlas02= Resources.Load("Images/2D_Images/game_ex/game_ex_02Atlas", typeof(UIAtlas)) as UIAtlas;
		gameAtlas03= Resources.Load("Images/2D_Images/game_ex/ex_bgAtlas", typeof(UIAtlas)) as UIAtlas;
	}
	private IEnumerator NextStage() {
		
		yield return new WaitForSeconds(2f);
		Application.LoadLevel("result");
	}
	/// <summary>
	/// Opens the tap gate two seconds after it starts; Start and each explanation switch start it
	/// by name.
	/// </summary>
	private IEnumerator waitEx() {
		
		yield return new WaitForSeconds(2f);
		isNextEX = true;
		
	}

	/// <summary>
	/// Builds localization keys from currentStage: stage 3 gives "03", so the title key is
	/// GameTitle03 and the short description key is GameSimpleDesc03; stage 10 gives "10".
	/// currentStage must be at least 1 and within gameSprite's length, or the array index throws.
	/// </summary>
	private void SetStage(){
		currentStage = Singleton<UserDataManager>.Instance.currentStage;
		Debug.Log(currentStage+"stage");

		if(currentStage<10){
						currentStageStr = "0"+currentStage;
				}else{
			currentStageStr = ""+currentStage;
		}
		
		currentGameSprite.sprite = gameSprite[currentStage-1];
		descriptionLabel.key = Constants.GAME_SIMPLEDESC+currentStageStr;

		titleLabel.key = Constants.GAME_TITLE+currentStageStr;
		titleShadowLabel.key = Constants.GAME_TITLE+currentStageStr;

		Debug.Log(Constants.GAME_TITLE+", "+currentStageStr+", "+descriptionLabel.key);
		Debug.Log(Constants.GAME_DESC+", "+currentStageStr+", "+titleLabel.key);
		Debug.Log(Constants.GAME_DESC+", "+currentStageStr+", "+titleShadowLabel.key);
   
	}
	private void InitLanguage(){
	
		// Android JNI exists only in an Android player; elsewhere the language falls back to Korean.
		if(Application.platform == RuntimePlatform.Android){
			AndroidJavaClass jc = new AndroidJavaClass("java/util/Locale");
			AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getDefault");
			AndroidJavaObject l = jc.GetStatic<AndroidJavaObject>("US");
			currentSystemLanguage1 = jo.Call<string>("getDisplayLanguage",l);
			AndroidJavaClass jc2 = new AndroidJavaClass("java/util/Locale");
			AndroidJavaObject jo2 = jc2.CallStatic<AndroidJavaObject>("getDefault");
			currentSystemLanguage2 = jo2.Call<string>("getLanguage");
		}
		// getDisplayLanguage with the US locale gives an English language name such as "English",
		// and getLanguage gives a code such as "en"; either match picks the language.
		if (currentSystemLanguage1.Equals("English") || currentSystemLanguage2.Equals ("en")) {
			currentLanguage = "English";
		} else if (currentSystemLanguage1.Equals("Korean") || currentSystemLanguage2.Equals ("ko")) {
			currentLanguage = "Korean";
		} else {
			currentLanguage = "Korean";
		}
		// Update applies currentLanguage on the next frame.
		isLanguagePending = true;
	}
	/// <summary>
	/// Loads the game scene one second after the explanation switch; Update starts it by name.
	/// </summary>
	private IEnumerator StageChange() {
		 
		yield return new WaitForSeconds(1.0f);
		switch(currentStage){
		case 1:
			Application.LoadLevel("GameSkewer");
			break;
		case 2:
			Application.LoadLevel("EyeTestScene");
			break;
		case 3:
			Application.LoadLevel("GameOdang");
			break;
		case 4:
			Application.LoadLevel("catchRoach");
			break;
		case 5:
			Application.LoadLevel("VirusKill");
			break;
		case 6:
			Application.LoadLevel("FishCutting");
			break;
		case 7:
			Application.LoadLevel("ColoredPaperScene");
			break;
		case 8:
			Application.LoadLevel("MarbleScene");
			break;
		case 9:
			Application.LoadLevel("matchAction");
			break;
		case 10:
			Application.LoadLevel("CafeScene");
			break;
		}
	}
	
	/// <summary>
	/// index is a position in AudioDatas; EXPLAINSOUND.BG is 0, the first entry.
	/// </summary>
	void PlayBGSound(int index)
	{
		sceneAudioController.MainBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}
}
