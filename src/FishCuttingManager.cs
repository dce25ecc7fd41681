/*
 * Runs one round of a fish-cutting game. Forty fish scroll past one at a time, and each shows a
 * random set of up to three cut lines that the red, yellow and blue buttons must clear before a
 * shrinking per-fish timer ends. A click flags a line, reSetNife and Seteffect clear it, and
 * Update then scores the cut and starts nextFish, which scrolls in the next fish through
 * moveFishItem and setLine. Wrong presses and missed fish bank the combo and cost a second of the
 * clock kept by Timer. After the last fish, a finish round counts presses against a draining
 * gauge, and moveSelectScene stores the score and grade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Coroutines here are started and stopped by their string names, so StopCoroutine with a name ends
/// every running instance of that method on this component, and renaming a method means updating
/// every such string. State passes between the coroutines, the click handlers and Update through
/// the shared bool fields, not through return values.
/// </summary>
public class FishCuttingManager : MonoBehaviour {
	
	/// <summary>
	/// Length in seconds of the panel jitter that Shake plays on a wrong press. magnitude scales a
	/// random value in [-0.5, 0.5], so the panels move by at most ±0.05 units.
	/// </summary>
	static float duration = 0.2f;
	static float magnitude = 0.1f;
	
	static string LEFT = "left";
	static string CENTER = "center";
	static string RIGHT = "right";

	static int VISION_ITEM_TYPE = 3;
	
	/// <summary>
	/// Score thresholds that GetGrade reads from index 0 (S) to 5 (E), so the array needs at least
	/// six entries. It is compared against scoreCount, not totalScore.
	/// </summary>
	public float[] gradeMinScores;
	/// <summary>
	/// Overwritten in Awake by the GameUiManager on the same GameObject, so a value set in the
	/// inspector is not kept.
	/// </summary>
	public GameUiManager ui;
	
	public UISprite finishEffect2;
	public UISprite finishText;
	
	public UISprite boardFinish;
	
	public GameObject timeObj;
	
	/// <summary>
	/// Each value is cast to int and used as an index into sceneAudioController.AudioDatas, so the
	/// order of these names must match the order of the clips in that list.
	/// </summary>
	private enum FISHCUTTINGSOUND{
		
		BUTTON, FINISH, ANSWER, WRONG_ANSWER, KNIFE, LINE, MOVE, BG, FEVER, FINISHBG, FINISH_SUCCESS, FINISH_FAIL, FINISH_MOVE ,TIME
	}
	public UISceneAudioController sceneAudioController;
	
	/// <summary>
	/// Loop guard for feverAnimation. It starts true and FeverEnd leaves it true, so that loop is
	/// ended by StopCoroutine there. Timer and FinishTime set it false when the round ends.
	/// </summary>
	private bool isFever = true;
	
	/// <summary>
	/// Sprite names that feverAnimation and FeverEnd pick by index. InitBg fills these lists first
	/// and InitFever appends more, so the indices read later (listBar 0 to 3, listEffectStar 0 to
	/// 5) all hold InitBg's entries.
	/// </summary>
	private List<string> listStar = new List<string>();
	private List<string> listBar = new List<string>();
	private List<string> listEffectStar = new List<string>();
	
	/// <summary>
	/// The two atlases effectStar switches between. feverAnimation moves to fever02 at the fourth
	/// frame, and both FeverEnd and the start of each pass set fever01 again.
	/// </summary>
	private UIAtlas fever01;
	private UIAtlas fever02;
	
	public SpriteRenderer gamebg;
	
	public UISprite push;
	
	/// <summary>
	/// Idle tracking. Timer adds each frame's time to QuiescenceTime, and every accepted colour
	/// press and every finish press resets it. Past 5 seconds Timer shows the push sprite, and
	/// isQuiescence keeps PushEffect from being restarted on every frame.
	/// </summary>
	private bool isQuiescence = false;
	
	private float QuiescenceTime = 0f;
	
	public GameObject particle;
	public GameObject particlePanel;
	/// <summary>
	/// Init fills this with exactly five instances, and Particles indexes 0 to 4 directly.
	/// </summary>
	private List<GameObject> particles = new List<GameObject>();

	private GameObject numberBgObj;

	private UISprite scoreBg;
	
	private UISprite barRight;
	private UISprite barLeft;
	private UISprite effectStar;
	private UISprite star01; 
	private UISprite star02;
	private UISprite fish_01;
	private UISprite fish_02;
	private UISprite fish_03;
	private UISprite fish_04;
	private UISprite finishLight;

	public GameObject nguiBgPrefab;
	private GameObject nguiBg;
	
	public int count = 10;
	
	/// <summary>
	/// isCombo guards the CheckCombo loop. comboTime is the 0.7 s after which CheckCombo banks
	/// comboCount through GetComboToScore.
	/// </summary>
	private bool isCombo = false;
	private int comboCount = 0;
	
	private float comboTime = 0.7f;
	
	/// <summary>
	/// itemScore and feverScore feed only totalScore: comboCount times itemScore per cut, further
	/// multiplied by feverScore during fever. feverCount counts cuts made outside fever and drops
	/// to 0 on a missed fish, a wrong press or the end of fever.
	/// </summary>
	public int itemScore = 100;
	public int feverScore = 2;
	public int feverCount = 0;
	private bool isFeverCheck = false; 
	private bool isFinishShark = false;
	
	/// <summary>
	/// seconds is the round time left. Timer subtracts frame time from it, and Shake and FishTimer
	/// each take a whole second as a penalty. maxSeconds is the full length, used for the slider
	/// and for the elapsed time stored at the end.
	/// </summary>
	public float seconds = 60f;
	public float maxSeconds = 60f;
	

	/// <summary>
	/// Set by Update once a fish is scored, and cleared by setLine. While it is true, reSetNife
	/// does nothing, so a knife press in that gap neither lowers lineCount nor clears a line.
	/// </summary>
	private bool isMove = false;

	public UISprite cuttingBoard;
	public UISprite sharkCuttingBoard;
	/// <summary>
	/// True only from GameStart until the cutting phase ends. It keeps Timer running and gates all
	/// three colour buttons, so presses outside it are ignored, not penalised.
	/// </summary>
	private bool isTimer = false;
	private bool isFinishTimer = true;
	
	public UISlider timeSlider;
	
	/// <summary>
	/// Lines still to be pressed on the current fish. setLine sets it and reSetNife lowers it; when
	/// it reaches 0, FishTimer is stopped so the fish cannot time out while the last effect plays.
	/// </summary>
	private int lineCount = 0;
	
	/// <summary>
	/// Per-button lock: while a flag is true, that button's next press counts as wrong. A press
	/// sets its own flag and Seteffect clears it after the cut. All three are set together while a
	/// fish scrolls in, after a missed fish, and when the round ends.
	/// </summary>
	private bool isRed = false;
	private bool isYellow = false;
	private bool isBlue = false;
	
	public GameObject buttonPrefab;
	
	/// <summary>
	/// Loop guard for the border and lamp blinking in finishAnimation. FinishTime and Timer set it
	/// false when the round ends.
	/// </summary>
	private bool isFinish = true;
	/// <summary>
	/// isLine01 to isLine03 stay true while the matching line on the current fish still needs a
	/// cut. Update counts the fish as cut once all three are false.
	/// </summary>
	private bool isLine01 = false;
	private bool isLine02 = false;
	private bool isLine03 = false;
	/// <summary>
	/// True from setLine until the fish is scored or missed, so Update scores each fish only once.
	/// </summary>
	private bool isPlay = false;
	/// <summary>
	/// Set on a finish success, and from then on Update holds the split-shark pose every frame.
	/// </summary>
	private bool isFinishPlay =false;
	/// <summary>
	/// Pattern index chosen by setLine. Update reads it to pick where the four pieces land.
	/// </summary>
	private int animationPattren = 0;
	
	public GameObject finishButtonPrefab;
	private GameObject finishObj;
	private GameObject finishButtonObj;
	private UISprite finishBoader;
	private UISprite finishLamp;
	
	public GameObject sharkHit;
	public UISprite shark01;
	private UISprite shark_hit01;
	private UISprite shark_hit02;
	
	/// <summary>
	/// Presses needed in the finish round. FinishButtonClick counts it down, and FinishTime
	/// succeeds only when it is exactly 0 as the gauge empties. With 8, eight presses win, and a
	/// ninth takes it to -1 and fails.
	/// </summary>
	public int finishCount =8;
	public UILabel finishCountLabel;
	public UISprite finishEffect;
	public UISprite finishKnife;
	private int totalScore =0;

	/// <summary>
	/// The value that is graded and stored as the game score: one point per cut fish, plus the
	/// bonus from GetComboToScore each time a combo is banked, plus 5 for a successful finish. A
	/// timeout sets it to 0.
	/// </summary>
	private int scoreCount = 0;
	
	public Camera camera2D;
	public GameObject gamePanel;
	public GameObject fishPanel;
	
	public GameObject fishItemPrefab;
	public GameObject fishItemPanel;
	
	private GameObject finishFish;
	
	private List<GameObject> fishItems = new List<GameObject>();
	
	private float fishItemPosY = 170f;
	/// <summary>
	/// Index into fishItems of the fish being cut. Only nextFish advances it, and it starts the
	/// finish round once the index reaches 40.
	/// </summary>
	private int currentItemIndex = 0;
	
	public UISprite line01;
	public UISprite line02;
	public UISprite line03;
	
	public UISprite knife01;
	public UISprite knife02;
	public UISprite knife03;

	public UISprite effect01;
	public UISprite effect02;
	public UISprite effect03;
	
	/// <summary>
	/// Per-fish time limit used by FishTimer. It starts at 1.1 s, nextFish takes 0.05 s off after
	/// every fish, and FishTimer never waits less than 0.61 s. After four fish the limit is 0.9 s;
	/// after ten it would be 0.6, which is below the floor, so it stays at 0.61.
	/// </summary>
	private float fishDelayMinTime = 0.61f;
	private float fishDelayTime = 1.1f;
	private float fishDelayInterval = 0.05f;
	
	/// <summary>
	/// True while the finish gauge is below 0.3 and FinishEffect is flashing the background.
	/// </summary>
	private bool isRight = false;

	void Awake () {
		ui = GetComponent<GameUiManager>();
	}
	
	/// <summary>
	/// Forces a 720 by 1280 full-screen resolution, builds the scene through Init (which also
	/// starts GameStart), and then begins the looping main background music.
	/// </summary>
	void Start () {
		Screen.SetResolution(720, 1280, true);
		Init();
		
		PlayBGSound((int)FISHCUTTINGSOUND.BG);
	}
	
	/// <summary>
	/// Loops until stopped, firing the five particle objects one after another at random spots.
	/// Each runs for 0.1 s except the second, which runs for 0.2 s, so one pass takes 0.6 s.
	/// FinishTime starts it on a success, and moveSelectScene stops it by name before the scene
	/// changes.
	/// </summary>
	IEnumerator Particles(){
		while(true){
			particles[0].transform.localPosition = new Vector3(UnityEngine.Random.Range(-100f, -200f), UnityEngine.Random.Range(50f, 150f), 0);
			particles[0].SetActive(true);
			particles[0].GetComponent<ParticleSystem>().Play();
			yield return new WaitForSeconds(0.1f);
			particles[0].GetComponent<ParticleSystem>().Stop();

			particles[1].transform.localPosition = new Vector3(UnityEngine.Random.Range(-100f, -200f), UnityEngine.Random.Range(380f, 480f), 0);
			particles[1].SetActive(true);
			particles[1].GetComponent<ParticleSystem>().Play();
			yield return new WaitForSeconds(0.2f);
			particles[1].GetComponent<ParticleSystem>().Stop();

			particles[2].transform.localPosition = new Vector3(UnityEngine.Random.Range(100f, 200f), UnityEngine.Random.Range(370f, 480f), 0);
			particles[2].SetActive(true);
			particles[2].GetComponent<ParticleSystem>().Play();
			yield return new WaitForSeconds(0.1f);
			particles[2].GetComponent<ParticleSystem>().Stop();

			particles[3].transform.localPosition = new Vector3(UnityEngine.Random.Range(150f, 280f), UnityEngine.Random.Range(50f, 150f), 0);
			particles[3].SetActive(true);
			particles[3].GetComponent<ParticleSystem>().Play();
			yield return new WaitForSeconds(0.1f);
			particles[3].GetComponent<ParticleSystem>().Stop();
			
			particles[4].transform.localPosition = new Vector3(UnityEngine.Random.Range(50f, 150f), UnityEngine.Random.Range(370f, 480f), 0);
			particles[4].SetActive(true);
			particles[4].GetComponent<ParticleSystem>().Play();
			yield return new WaitForSeconds(0.1f);
			particles[4].GetComponent<ParticleSystem>().Stop();
		}
	}
	
	/// <summary>
	/// Waits 0.5 s, shows the start message, waits another second, then opens input through
	/// isTimer, starts the round clock and arms the first fish. Fish 0 never gets a moveFishItem
	/// call; it is used at the height makeFishItem gave it.
	/// </summary>
	IEnumerator GameStart(){
		yield return new WaitForSeconds(0.5f);
		ui.UpdateGameStart("GAME START");
		yield return new WaitForSeconds(1f);
		isTimer = true;
		StartCoroutine("Timer");
		// Random.Range with int arguments excludes the upper bound, so this picks one of the seven
		// patterns, 0 to 6, that setLine handles.
		setLine(UnityEngine.Random.Range(0,7));
	}
	
	void Update () {
		// On Android the back key leaves the round at once and loads the select scene that matches
		// the stored game mode.
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)){
			int gameMode = Singleton<UserDataManager>.Instance.GetGameMode();
			if(gameMode == Constants.GAME_STORY_MODE){
				Application.LoadLevel("StroyMode");
			}else{
				Application.LoadLevel("FreeMode");
			}
		}
		
		// Runs every frame after a finish success, keeping the shark shown as the hit sprite with
		// its two halves placed apart until the scene changes.
		if(isFinishPlay){
			sharkHit.SetActive(true);
			shark01.enabled = false;
			shark_hit01.transform.localPosition = new Vector3(0, 400f, 0);
			shark_hit02.transform.localPosition = new Vector3(0, -300f, 0);
		}
		
		// A fish counts as cut once setLine has armed it (isPlay) and Seteffect has cleared every
		// line it showed. setLine sets the lines a pattern does not use to false from the start.
		// isPlay is cleared below, so this block runs once per fish.
		if(isPlay && !isLine01 && !isLine02 && !isLine03){
			isMove = true;
			comboCount++;
			ui.UpdateCombo(comboCount);
			scoreCount++;
			StartCoroutine("CheckCombo");
			// The fish is finished, so its time limit must not expire. Otherwise FishTimer would
			// add a penalty and start a second nextFish for the same fish.
			StopCoroutine("FishTimer");
			
			// comboCount has already been raised for this cut. For example, with comboCount at 3
			// and itemScore 100 this adds 300 to totalScore, or 600 during fever with feverScore
			// 2.
			if(!isFeverCheck){
				feverCount++;
				totalScore += comboCount * itemScore;
			}else{
				totalScore += comboCount * itemScore * feverScore;
			}
			
			// Fever is not started on the last fish (index 39), because the finish round follows
			// it.
			if(!isFeverCheck && feverCount == 10 && currentItemIndex < 39){
				isFeverCheck = true;
				StartCoroutine("feverAnimation");
			}
			
			Debug.Log(currentItemIndex);
			isPlay = false;
			
			// The four pieces are found by tag, so every fish instance must carry all four tags,
			// or the shakes below run on a null piece.
			GameObject fishItem = fishItems[currentItemIndex];
			UISprite[] fishs = fishItem.GetComponentsInChildren<UISprite>();
			
			UISprite piece01 = null;
			UISprite piece02 = null;
			UISprite piece03 = null;
			UISprite piece04 = null;
			
			foreach(UISprite fish in fishs){
				if(fish.tag == "fish01"){
					piece01 = fish;
				}else if(fish.tag == "fish02"){
					piece02 = fish;
				}else if(fish.tag == "fish03"){
					piece03 = fish;
				}else if(fish.tag == "fish04"){
					piece04 = fish;
				}
			}
			
			iTween.ShakePosition(piece01.gameObject, 
				iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
			iTween.ShakePosition(piece02.gameObject, 
				iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
			iTween.ShakePosition(piece03.gameObject, 
				iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
			iTween.ShakePosition(piece04.gameObject, 
				iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
			
			// Spreads the pieces along x to show the cut, using a layout for each line pattern
			// from setLine. Pattern 2 moves only the two outer pieces and leaves pieces two and
			// three where they are.
			switch(animationPattren){
			case 0:
				piece01.transform.localPosition = new Vector3(-270f, 0f, 0f);
				piece02.transform.localPosition = new Vector3(-80f, 0f, 0f);
				piece03.transform.localPosition = new Vector3(90f, 0f, 0f);
				piece04.transform.localPosition = new Vector3(280f, 0f, 0f);
				break;
			case 1:
				piece01.transform.localPosition = new Vector3(-252f, 0f, 0f);
				piece02.transform.localPosition = new Vector3(-80f, 0f, 0f);
				piece03.transform.localPosition = new Vector3(95f, 0f, 0f);
				piece04.transform.localPosition = new Vector3(279f, 0f, 0f);
				break;
			case 2:
				piece01.transform.localPosition = new Vector3(-252f, 0f, 0f);
				piece04.transform.localPosition = new Vector3(280f, 0f, 0f);
				break;
			case 3:
				piece01.transform.localPosition = new Vector3(-270f, 0f, 0f);
				piece02.transform.localPosition = new Vector3(-80f, 0f, 0f);
				piece03.transform.localPosition = new Vector3(95f, 0f, 0f);
				piece04.transform.localPosition = new Vector3(262f, 0f, 0f);
				break;
			case 4:
				piece01.transform.localPosition = new Vector3(-252f, 0f, 0f);
				piece02.transform.localPosition = new Vector3(-80f, 0f, 0f);
				piece03.transform.localPosition = new Vector3(59f, 0f, 0f);
				piece04.transform.localPosition = new Vector3(262f, 0f, 0f);
				break;
			case 5:
				piece01.transform.localPosition = new Vector3(-252f, 0f, 0f);
				piece02.transform.localPosition = new Vector3(-44f, 0f, 0f);
				piece03.transform.localPosition = new Vector3(95f, 0f, 0f);
				piece04.transform.localPosition = new Vector3(262f, 0f, 0f);
				break;
			case 6:
				piece01.transform.localPosition = new Vector3(-252f, 0f, 0f);
				piece02.transform.localPosition = new Vector3(-80f, 0f, 0f);
				piece03.transform.localPosition = new Vector3(95f, 0f, 0f);
				piece04.transform.localPosition = new Vector3(262f, 0f, 0f);
				break;
			}
			
			// nextFish destroys this fish after a short wait and brings in either the next fish or
			// the finish round.
			StartCoroutine("nextFish");
		}
	}
	
	/// <summary>
	/// Order matters here. InitBg creates nguiBg, which InitFever searches, and the five particle
	/// instances must exist before Particles can run. GameStart is started last, once all fish are
	/// built.
	/// </summary>
	private void Init(){
		
		InitBg();
		
		InitFever();
		
		InitFishItems();
		
		for(int i=0; i<5; i++){
			
			// Each instance is parented to particlePanel and kept inactive until Particles places
			// and enables it.
			GameObject obj = NGUITools.AddChild(particlePanel, particle);
			obj.transform.parent = particlePanel.transform;

			obj.transform.localScale = new Vector3(1, 1, 1);
			obj.transform.position = new Vector3(0, 0, 0);
			
			obj.SetActive(false);
			
			Debug.Log(obj.name);
			particles.Add(obj);			
		}
		
		StartCoroutine("GameStart");
	}
	
	

	/// <summary>
	/// Builds the background from its prefab and caches sprites by name. sharkHit is activated
	/// first because GetComponentsInChildren skips inactive objects by default, so shark02 and
	/// shark03 are found only while it is active; it is hidden again at the end.
	/// </summary>
	private void InitBg() {
		
		nguiBg = NGUITools.AddChild(gamePanel, nguiBgPrefab);
		sharkHit.SetActive(true);
		UILabel nguiBgLabel = nguiBg.GetComponentInChildren<UILabel>();
		
		nguiBgLabel.enabled = false;
		
		// Shows the starting press count, for example "x 8" with the default finishCount.
		finishCountLabel.text = "x "+finishCount;
		
		UISprite[] sprites = sharkHit.GetComponentsInChildren<UISprite>();
		
		foreach(UISprite sprite in sprites){
			if(sprite.name == "shark02"){
				shark_hit01 = sprite;
			}else if(sprite.name == "shark03"){
				shark_hit02 = sprite;
			}
		}
		
		// These entries come first in each list, so listBar[3] is "guide_normal", the bar sprite
		// FeverEnd restores.
		listStar.Add("star_01");
		listStar.Add("star_02");
		
		listBar.Add("guide_fever_01");
		listBar.Add("guide_fever_02");
		listBar.Add("guide_fever_03");
		listBar.Add("guide_normal");
		
		listEffectStar.Add("fever_01");
		listEffectStar.Add("fever_02");
		listEffectStar.Add("fever_03");
		listEffectStar.Add("fever_04");
		listEffectStar.Add("fever_05");
		listEffectStar.Add("fever_06");
		
		UISprite[] bgSprites = nguiBg.GetComponentsInChildren<UISprite>();
		
		foreach(UISprite sprite in bgSprites){
			if(sprite.name == "Fever_Left"){
				barLeft = sprite;
			}else if(sprite.name == "Fever_Right"){
				barRight = sprite;
			}else if(sprite.name == "fever_effect_Star"){
				effectStar = sprite;
			}else if(sprite.name == "Fever_Star01"){
				star01 = sprite;
			}else if(sprite.name == "Fever_Star02"){
				star02 = sprite;
			}else if(sprite.name == "Score_BG"){
				scoreBg = sprite;
			}
		}
		
		// If an atlas asset is missing, Resources.Load returns null and effectStar later receives
		// a null atlas.
		fever01 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_00", 
                   typeof( UIAtlas )) as UIAtlas;
		
		fever02 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_01", 
                   typeof( UIAtlas )) as UIAtlas;
		
		Debug.Log("shark02 -" + shark_hit01.name + ",shark03"+shark_hit02.name);
		sharkHit.SetActive(false);
		scoreBg.enabled = false;
	}
	
	/// <summary>
	/// Creates all forty fish under fishItemPanel at once. makeFishItem gives each its sprites and
	/// a fixed height, so the panel scrolls them into view one at a time.
	/// </summary>
	private void InitFishItems(){
		
		for(int i =0;i<40;i++){
			GameObject fishItem = NGUITools.AddChild(fishItemPanel, fishItemPrefab);
			
			fishItem.transform.localScale = new Vector3(1, 1, 1);
			fishItem.transform.position = new Vector3(0, 0, 0);
			
			fishItems.Add(makeFishItem(fishItem, i));
		}
		Debug.Log(fishItems.Count);
	}
	
	/// <summary>
	/// Shortens the next fish's time limit by fishDelayInterval. After 0.05 s it destroys the
	/// current fish, then either scrolls to the next one or, after index 39, closes input and
	/// starts the finish round. Update starts it after a cut and FishTimer starts it after a missed
	/// fish.
	/// </summary>
	IEnumerator nextFish(){
		fishDelayTime -= fishDelayInterval;
		StopCoroutine("CheckCombo");
		Debug.Log(isMove);
			
			
			yield return new WaitForSeconds(0.05f);
			// Destroy leaves a destroyed entry in fishItems. The index only grows, and fishItems
			// is only read at currentItemIndex, so that entry is never read again.
			Destroy(fishItems[currentItemIndex]);
			currentItemIndex++;
			if(currentItemIndex < 40){
				StartCoroutine("moveFishItem", currentItemIndex);
			}else{
				isTimer = false;
				StartCoroutine("redayFinish");
			}
	}
	
	/// <summary>
	/// Closes the cutting phase. It cancels the pending five-second FeverEnd and runs it now, so
	/// normal music and bar sprites return, then banks the combo and hides the lines, slider and
	/// clock. After a second it slides the object behind buttonPrefab down 250 units.
	/// </summary>
	IEnumerator redayFinish(){
		
		CancelInvoke("FeverEnd");
		FeverEnd();
		PlayTimeStop();
		
		scoreCount += GetComboToScore(comboCount);
		comboCount = 0;
		
		isRed = isYellow = isBlue = false;
		
		line01.enabled= line02.enabled= line03.enabled= false;
		
		timeSlider.gameObject.SetActive(false);
		StopCoroutine("Timer");
		
		yield return new WaitForSeconds(1f);
		
		float itemPosOffY = 250f;
		Vector3 endPos = new Vector3(
						buttonPrefab.transform.localPosition.x,
						buttonPrefab.transform.localPosition.y-itemPosOffY, 0);
		
		float time = 0;
		// Lerp starts from the current position each frame while t grows with frame time, so the
		// motion eases out. Lerp clamps t at 1, so after about one second the position equals
		// endPos exactly and the loop ends.
		while(endPos != buttonPrefab.transform.localPosition){
			time += Time.deltaTime * 1;
			buttonPrefab.transform.localPosition = 
				Vector3.Lerp(buttonPrefab.transform.localPosition, endPos, time);
			
			yield return new WaitForEndOfFrame();
		}
		
		shark01.enabled = true;
		sharkCuttingBoard.enabled = true;
		cuttingBoard.enabled = false;
		boardFinish.enabled = true;
		
		StopCoroutine("FishTimer");
		
		// Both banners slide in to x 0 over 0.5 s and slide out to x -7 after a 1.2 s delay. The
		// 1.8 s wait at the start of finishAnimation covers this, since the exit ends at 1.7 s.
		LeanTween.move(finishEffect2.gameObject, new Vector3(0,0.6f,0), 0.5f).setEase(LeanTweenType.easeInQuint);
		PlaySound((int)FISHCUTTINGSOUND.FINISH_MOVE);
		LeanTween.move(finishText.gameObject, new Vector3(0,0.6f,0), 0.5f).setEase(LeanTweenType.easeInQuint).setDelay(0.2f);
		
		LeanTween.move(finishEffect2.gameObject, new Vector3(-7,0.6f,0), 0.5f).setEase(LeanTweenType.easeInQuint).setDelay(1.2f);
		LeanTween.move(finishText.gameObject, new Vector3(-7,0.6f,0), 0.5f).setEase(LeanTweenType.easeInQuint).setDelay(1.2f);
		
		StartCoroutine("finishAnimation");
	}
	
	/// <summary>
	/// The part before the first yield runs inside the click handler. When the last pending line is
	/// pressed, lineCount reaches 0 and FishTimer is stopped, so the fish cannot time out during
	/// the 0.2 s knife display and the effect that follows. Index 3 hides the finish knife.
	/// </summary>
	IEnumerator reSetNife(int index){
		if(!isMove){
			lineCount--;
			if(lineCount == 0)
				StopCoroutine("FishTimer");
			
			yield return new WaitForSeconds(0.2f);
			switch(index){
				case 0 : knife01.enabled = false; break;
				case 1 : knife02.enabled = false; break;
				case 2 : knife03.enabled = false; break;
				case 3 : finishKnife.enabled = false; break;
			}
			StartCoroutine("Seteffect",index);
		}
	}
	
	/// <summary>
	/// Shows the knife-hit sprite and the split shark for 0.1 s, then restores both.
	/// FinishButtonClick stops any earlier run first, so rapid presses restart this flash rather
	/// than overlapping it.
	/// </summary>
	IEnumerator KnifeEffect(){
		finishKnife.spriteName = "shark_knife_hit";
		shark01.enabled = false;
		sharkHit.SetActive(true);
		
		yield return new WaitForSeconds(0.1f);
		finishKnife.spriteName = "shark_knife";
		shark01.enabled = true;
		sharkHit.SetActive(false);
	}
	
	/// <summary>
	/// Pulses one line's effect sprite through scales 0.9, 1.2 and 1.4, with a short wait (at least
	/// one frame) after each, then clears that line's isLine flag and button lock. Clearing isLine
	/// is what lets Update see the fish as cut, so a cut registers about 0.2 s plus three frames
	/// after the press. Index 3 plays only the finish effect and changes no flags.
	/// </summary>
	IEnumerator Seteffect(int index){
		switch(index){
			case 0:
				line01.enabled = false;
				effect01.enabled = true;
				effect01.transform.localScale = new Vector3(0.9f,0.9f,0.0f);
				yield return new WaitForSeconds(0.01f);
				effect01.transform.localScale = new Vector3(1.2f,1.2f,1f);
				yield return new WaitForSeconds(0.01f);
				effect01.transform.localScale = new Vector3(1.4f,1.4f,1f);
				yield return new WaitForSeconds(0.01f);
				effect01.enabled = false;
				isLine01 = false;
				isRed = false;
			break;
			case 1:
				line02.enabled = false;
				effect02.enabled = true;
				effect02.transform.localScale = new Vector3(0.9f,0.9f,0.0f);
				yield return new WaitForSeconds(0.01f);
				effect02.transform.localScale = new Vector3(1.2f,1.2f,1f);
				yield return new WaitForSeconds(0.01f);
				effect02.transform.localScale = new Vector3(1.4f,1.4f,1f);
				yield return new WaitForSeconds(0.01f);
				effect02.enabled = false;
				isLine02 = false;
				isYellow = false;
			break;
			case 2:
				line03.enabled = false;
				effect03.enabled = true;
				effect03.transform.localScale = new Vector3(0.9f,0.9f,0.0f);
				yield return new WaitForSeconds(0.01f);
				effect03.transform.localScale = new Vector3(1.2f,1.2f,1f);
				yield return new WaitForSeconds(0.01f);
				effect03.transform.localScale = new Vector3(1.4f,1.4f,1f);
				yield return new WaitForSeconds(0.01f);
				effect03.enabled = false;
				isLine03 = false;
				isBlue = false;
			break;
			case 3:
				finishEffect.enabled = true;
				finishEffect.transform.localScale = new Vector3(0.9f,0.9f,0.0f);
				yield return new WaitForSeconds(0.01f);
				finishEffect.transform.localScale = new Vector3(1.2f,1.2f,1f);
				yield return new WaitForSeconds(0.01f);
				finishEffect.transform.localScale = new Vector3(1.4f,1.4f,1f);
				yield return new WaitForSeconds(0.01f);
				finishEffect.enabled = false;
				break;
		}
	}
	
	/// <summary>
	/// After two seconds, hides all lines and knives, marks every line as uncut and clears isPlay,
	/// so Update will not score the current fish.
	/// </summary>
	IEnumerator reSetLine(){
		
		yield return new WaitForSeconds(2);
		
		line01.enabled = line02.enabled = line03.enabled = false;
		knife01.enabled = knife02.enabled = knife03.enabled = false;
		
		isLine01 = isLine02 = isLine03 = true;
		isPlay = false;
	}
	
	/// <summary>
	/// Arms the current fish: it resets isMove and lineCount, starts its FishTimer and stores the
	/// pattern for Update's piece layout. Pattern 0 shows all three lines, 1 shows lines two and
	/// three, 2 shows one and three, 3 shows one and two, 4 shows three, 5 shows one and 6 shows
	/// two. lineCount equals the number of lines shown.
	/// </summary>
	private void setLine(int index){
		isMove = false;
		lineCount = 0;
		StartCoroutine("FishTimer");
		PlaySound((int)FISHCUTTINGSOUND.LINE);
		isPlay = true;
		animationPattren = index;
		switch(index){
		case 0 :
			line01.enabled=true;line02.enabled=true;line03.enabled=true;
			isLine01 = isLine02 = isLine03 = true;
		
			lineCount = 3;
			break;
		case 1:
			line01.enabled=false;line02.enabled=true;line03.enabled=true;
			isLine01 = false;isLine02 = true;isLine03 = true;
			lineCount = 2;
			break;
		case 2:
			line01.enabled=true;line02.enabled=false;line03.enabled=true;
			isLine01 = true;isLine02 = false;isLine03 = true;
			lineCount = 2;
			break;
		case 3:
			line01.enabled=true;line02.enabled=true;line03.enabled=false;
			isLine01 = true;isLine02 = true;isLine03 = false;
			lineCount = 2;
			break;
		case 4:
			line01.enabled=false;line02.enabled=false;line03.enabled=true;
			isLine01 = false;isLine02 = false;isLine03 = true;
			lineCount = 1;
			break;
		case 5:
			line01.enabled=true;line02.enabled=false;line03.enabled=false;
			isLine01 = true;isLine02 = false;isLine03 = false;
			lineCount = 1;
			break;
		case 6:
			line01.enabled=false;line02.enabled=true;line03.enabled=false;
			isLine01 = false;isLine02 = true;isLine03 = false;
			lineCount = 1;
			break;
		}
	}
	
	/// <summary>
	/// Sets the four piece sprites and the y position of fish number index. The fish_01 to fish_04
	/// fields hold only the pieces of the object being set up, and each call overwrites them.
	/// Heights run -190, 100, 430, 780, 1050, 1350, 1700, 2050, then rise by 400 per fish up to
	/// 14850 at index 39. An index outside 0 to 39 keeps the prefab's sprites and position.
	/// </summary>
	private GameObject makeFishItem(GameObject obj, int index){
		
		string tag = string.Empty;

		Transform item = obj.GetComponentInChildren<UISprite>().transform;
		
		UISprite[] fishs = obj.GetComponentsInChildren<UISprite>();
		
		foreach(UISprite fish in fishs){
			if(fish.tag == "fish01"){
				fish_01 = fish;
			}else if(fish.tag == "fish02"){
				fish_02 = fish;
			}else if(fish.tag == "fish03"){
				fish_03 = fish;
			}else if(fish.tag == "fish04"){
				fish_04 = fish;
			}
		} 
		
		switch(index){
		case 1:
			fish_01.spriteName = "fish_a1";fish_02.spriteName = "fish_a2";fish_03.spriteName = "fish_a3";fish_04.spriteName = "fish_a4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 100f, 0f);
			break;
		case 3:
			fish_01.spriteName = "fish_b1";fish_02.spriteName = "fish_b2";fish_03.spriteName = "fish_b3";fish_04.spriteName = "fish_b4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 780f, 0f);
			break;
		case 0:
			fish_01.spriteName = "fish_c1";fish_02.spriteName = "fish_c2";fish_03.spriteName = "fish_c3";fish_04.spriteName = "fish_c4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, -190f, 0f);
			break;
		case 4:
			fish_01.spriteName = "fish_d1";fish_02.spriteName = "fish_d2";fish_03.spriteName = "fish_d3";fish_04.spriteName = "fish_d4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 1050f, 0f);
			break;
		case 2:
			fish_01.spriteName = "fish_e1";fish_02.spriteName = "fish_e2";fish_03.spriteName = "fish_e3";fish_04.spriteName = "fish_e4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 430f, 0f);
			break;
		case 5:
			fish_01.spriteName = "fish_c1";fish_02.spriteName = "fish_c2";fish_03.spriteName = "fish_c3";fish_04.spriteName = "fish_c4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 1350f, 0f);
			break;
		case 6:
			fish_01.spriteName = "fish_a1";fish_02.spriteName = "fish_a2";fish_03.spriteName = "fish_a3";fish_04.spriteName = "fish_a4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 1700f, 0f);
			break;
		case 7:
			fish_01.spriteName = "fish_b1";fish_02.spriteName = "fish_b2";fish_03.spriteName = "fish_b3";fish_04.spriteName = "fish_b4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 2050f, 0f);
			break;
		case 8:
			fish_01.spriteName = "fish_e1";fish_02.spriteName = "fish_e2";fish_03.spriteName = "fish_e3";fish_04.spriteName = "fish_e4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 2450f, 0f);
			break;
		case 9:
			fish_01.spriteName = "fish_c1";fish_02.spriteName = "fish_c2";fish_03.spriteName = "fish_c3";fish_04.spriteName = "fish_c4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 2850f, 0f);
			break;
		case 10:
			fish_01.spriteName = "fish_a1";fish_02.spriteName = "fish_a2";fish_03.spriteName = "fish_a3";fish_04.spriteName = "fish_a4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 3250f, 0f);
			break;
		case 11:
			fish_01.spriteName = "fish_d1";fish_02.spriteName = "fish_d2";fish_03.spriteName = "fish_d3";fish_04.spriteName = "fish_d4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 3650f, 0f);
			break;
		case 12:
			fish_01.spriteName = "fish_b1";fish_02.spriteName = "fish_b2";fish_03.spriteName = "fish_b3";fish_04.spriteName = "fish_b4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 4050f, 0f);
			break;
		case 13:
			fish_01.spriteName = "fish_e1";fish_02.spriteName = "fish_e2";fish_03.spriteName = "fish_e3";fish_04.spriteName = "fish_e4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 4450f, 0f);
			break;
		case 14:
			fish_01.spriteName = "fish_a1";fish_02.spriteName = "fish_a2";fish_03.spriteName = "fish_a3";fish_04.spriteName = "fish_a4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 4850f, 0f);
			break;
		case 15:
			fish_01.spriteName = "fish_c1";fish_02.spriteName = "fish_c2";fish_03.spriteName = "fish_c3";fish_04.spriteName = "fish_c4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 5250f, 0f);
			break;
		case 16:
			fish_01.spriteName = "fish_d1";fish_02.spriteName = "fish_d2";fish_03.spriteName = "fish_d3";fish_04.spriteName = "fish_d4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 5650f, 0f);
			break;
		case 17:
			fish_01.spriteName = "fish_b1";fish_02.spriteName = "fish_b2";fish_03.spriteName = "fish_b3";fish_04.spriteName = "fish_b4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 6050f, 0f);
			break;
		case 18:
			fish_01.spriteName = "fish_e1";fish_02.spriteName = "fish_e2";fish_03.spriteName = "fish_e3";fish_04.spriteName = "fish_e4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 6450f, 0f);
			break;
		case 19:
			fish_01.spriteName = "fish_a1";fish_02.spriteName = "fish_a2";fish_03.spriteName = "fish_a3";fish_04.spriteName = "fish_a4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 6850f, 0f);
			break;
		case 20:
			fish_01.spriteName = "fish_a1";fish_02.spriteName = "fish_a2";fish_03.spriteName = "fish_a3";fish_04.spriteName = "fish_a4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 7250f, 0f);
			break;
		case 21:
			fish_01.spriteName = "fish_b1";fish_02.spriteName = "fish_b2";fish_03.spriteName = "fish_b3";fish_04.spriteName = "fish_b4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 7650f, 0f);
			break;
		case 22:
			fish_01.spriteName = "fish_c1";fish_02.spriteName = "fish_c2";fish_03.spriteName = "fish_c3";fish_04.spriteName = "fish_c4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 8050f, 0f);
			break;
		case 23:
			fish_01.spriteName = "fish_d1";fish_02.spriteName = "fish_d2";fish_03.spriteName = "fish_d3";fish_04.spriteName = "fish_d4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 8450f, 0f);
			break;
		case 24:
			fish_01.spriteName = "fish_e1";fish_02.spriteName = "fish_e2";fish_03.spriteName = "fish_e3";fish_04.spriteName = "fish_e4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 8850f, 0f);
			break;
		case 25:
			fish_01.spriteName = "fish_c1";fish_02.spriteName = "fish_c2";fish_03.spriteName = "fish_c3";fish_04.spriteName = "fish_c4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 9250f, 0f);
			break;
		case 26:
			fish_01.spriteName = "fish_a1";fish_02.spriteName = "fish_a2";fish_03.spriteName = "fish_a3";fish_04.spriteName = "fish_a4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 9650f, 0f);
			break;
		case 27:
			fish_01.spriteName = "fish_b1";fish_02.spriteName = "fish_b2";fish_03.spriteName = "fish_b3";fish_04.spriteName = "fish_b4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 10050f, 0f);
			break;
		case 28:
			fish_01.spriteName = "fish_e1";fish_02.spriteName = "fish_e2";fish_03.spriteName = "fish_e3";fish_04.spriteName = "fish_e4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 10450f, 0f);
			break;
		case 29:
			fish_01.spriteName = "fish_c1";fish_02.spriteName = "fish_c2";fish_03.spriteName = "fish_c3";fish_04.spriteName = "fish_c4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 10850f, 0f);
			break;
		case 30:
			fish_01.spriteName = "fish_a1";fish_02.spriteName = "fish_a2";fish_03.spriteName = "fish_a3";fish_04.spriteName = "fish_a4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 11250f, 0f);
			break;
		case 31:
			fish_01.spriteName = "fish_d1";fish_02.spriteName = "fish_d2";fish_03.spriteName = "fish_d3";fish_04.spriteName = "fish_d4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 11650f, 0f);
			break;
		case 32:
			fish_01.spriteName = "fish_b1";fish_02.spriteName = "fish_b2";fish_03.spriteName = "fish_b3";fish_04.spriteName = "fish_b4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 12050f, 0f);
			break;
		case 33:
			fish_01.spriteName = "fish_e1";fish_02.spriteName = "fish_e2";fish_03.spriteName = "fish_e3";fish_04.spriteName = "fish_e4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 12450f, 0f);
			break;
		case 34:
			fish_01.spriteName = "fish_a1";fish_02.spriteName = "fish_a2";fish_03.spriteName = "fish_a3";fish_04.spriteName = "fish_a4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 12850f, 0f);
			break;
		case 35:
			fish_01.spriteName = "fish_c1";fish_02.spriteName = "fish_c2";fish_03.spriteName = "fish_c3";fish_04.spriteName = "fish_c4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 13250f, 0f);
			break;
		case 36:
			fish_01.spriteName = "fish_d1";fish_02.spriteName = "fish_d2";fish_03.spriteName = "fish_d3";fish_04.spriteName = "fish_d4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 13650f, 0f);
			break;
		case 37:
			fish_01.spriteName = "fish_b1";fish_02.spriteName = "fish_b2";fish_03.spriteName = "fish_b3";fish_04.spriteName = "fish_b4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 14050f, 0f);
			break;
		case 38:
			fish_01.spriteName = "fish_e1";fish_02.spriteName = "fish_e2";fish_03.spriteName = "fish_e3";fish_04.spriteName = "fish_e4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 14450f, 0f);
			break;
		case 39:
			fish_01.spriteName = "fish_a1";fish_02.spriteName = "fish_a2";fish_03.spriteName = "fish_a3";fish_04.spriteName = "fish_a4";
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 14850f, 0f);
			break;
		}
		
		return obj;
	}
	
	/// <summary>
	/// Looks up the fever sprites and atlases again on nguiBg, so it must run after InitBg has
	/// created it. The names it appends land after InitBg's entries (listBar 4 to 7, listEffectStar
	/// 6 to 11), and feverAnimation and FeverEnd read only lower indices.
	/// </summary>
	private void InitFever() {
		listStar.Add("star_01");
		listStar.Add("star_02");
		
		listBar.Add("guide_fever_01");
		listBar.Add("guide_fever_02");
		listBar.Add("guide_fever_03");
		listBar.Add("guide_fever_04");
		
		listEffectStar.Add("fever_01");
		listEffectStar.Add("fever_02");
		listEffectStar.Add("fever_03");
		listEffectStar.Add("fever_04");
		listEffectStar.Add("fever_05");
		listEffectStar.Add("fever_06");
		
		UISprite[] sprites = nguiBg.GetComponentsInChildren<UISprite>();
		
		foreach(UISprite sprite in sprites){
			if(sprite.name == "Fever_Left"){
				barLeft = sprite;
			}else if(sprite.name == "Fever_Right"){
				barRight = sprite;
			}else if(sprite.name == "fever_effect_Star"){
				effectStar = sprite;
			}else if(sprite.name == "Fever_Star01"){
				star01 = sprite;
			}else if(sprite.name == "Fever_Star02"){
				star02 = sprite;
			}
		}
		
		fever01 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_00", 
                   typeof( UIAtlas )) as UIAtlas;
		
		fever02 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_01", 
                   typeof( UIAtlas )) as UIAtlas;
	}
	/// <summary>
	/// Instantiates the finish button under gamePanel and points its UIButtonMessage at
	/// FinishButtonClick on this object. It caches the border, lamp and light sprites used by
	/// finishAnimation, FinishTime and FinishButtonClick, then starts the gauge countdown. The
	/// prefab must contain a "Button" sprite with a UIButtonMessage and a "Border" sprite, or the
	/// wiring here or FinishTime's first frame throws.
	/// </summary>
	private void MakeFinishButton(){
		finishCountLabel.enabled = true;
		
		finishObj = NGUITools.AddChild(gamePanel, finishButtonPrefab);
		finishObj.SetActive(true);
		finishObj.transform.localPosition = new Vector3(0,-400,100);
		finishObj.transform.localScale = new Vector3(0.8f,0.8f,1f);
		
		UISprite[] sprites = finishObj.GetComponentsInChildren<UISprite>();
		
		foreach(UISprite sprite in sprites){
			if(sprite.name == "Button"){
				Debug.Log("whay?");
				finishButtonObj = sprite.gameObject;
				UIButtonMessage msg = sprite.GetComponent<UIButtonMessage>();
				msg.target = this.gameObject;
				msg.functionName = "FinishButtonClick";
				
			}else if(sprite.name == "Border"){
				finishBoader = sprite;
			}else if(sprite.name == "FinishLamp"){
				finishLamp = sprite;
			}else if(sprite.name == "FeverLight"){
				finishLight = sprite;
			}
		}
		
		StartCoroutine("FinishTime");
	}
	
	/// <summary>
	/// Sets the layer on root and on every descendant, using an explicit stack in place of
	/// recursion. Each transform is visited once, so the visiting order does not matter.
	/// </summary>
	void MoveToLayer(Transform root, int layer) {
		Stack<Transform> stack = new Stack<Transform>();
		stack.Push(root);
		while (stack.Count != 0) {
			Transform item = stack.Pop();
			
			item.gameObject.layer = layer;
			
			Debug.Log("while : " + item.gameObject.name + ", " + item.gameObject.layer);
			foreach(Transform child in item) {
				stack.Push(child);
			}
		}
	}
	
	/// <summary>
	/// A press counts only while the round clock runs, this button is unlocked and the current fish
	/// still shows the red line. Any other press during the round goes to Shake as a wrong answer.
	/// The yellow and blue handlers below apply the same rule to lines two and three.
	/// </summary>
	private void RedButtonClick(){
		if(isTimer){
			if(!isRed && isLine01){
				
				QuiescenceTime = 0;
				Debug.Log("red ");
				isRed = true;
				knife01.enabled = true;
				
				PlaySound((int)FISHCUTTINGSOUND.BUTTON);
				PlaySound((int)FISHCUTTINGSOUND.KNIFE);
				StartCoroutine("reSetNife", 0);
			}else{
				StartCoroutine("Shake");
			}
		}
	}
	private void YellowButtonClick(){
		if(isTimer){
			if(!isYellow && isLine02 && isTimer){
				
				QuiescenceTime = 0;
				Debug.Log("isYellow ");
				isYellow = true;
				knife02.enabled = true;
				
				PlaySound((int)FISHCUTTINGSOUND.BUTTON);
				PlaySound((int)FISHCUTTINGSOUND.KNIFE);
				StartCoroutine("reSetNife", 1);
			}else{
				StartCoroutine("Shake");
			}
		}
	}
	private void BlueButtonClick(){
		
		if(isTimer){
			if(!isBlue && isLine03 && isTimer){
				
				QuiescenceTime = 0;
				isBlue = true;
				Debug.Log("isBlue ");
				knife03.enabled = true;
				
				PlaySound((int)FISHCUTTINGSOUND.BUTTON);
				PlaySound((int)FISHCUTTINGSOUND.KNIFE);
				StartCoroutine("reSetNife", 2);
			}else{
				StartCoroutine("Shake");
			}
		}
	}
	
	/// <summary>
	/// Each press lowers finishCount. While it stays at 0 or above, the press shakes the shark,
	/// restarts the knife flash and toggles the light. Once it drops below zero the label reads
	/// "FAIL", and FinishTime will fail the round because success needs exactly 0. With 8, the
	/// eighth press shows "x 0" and a ninth shows "FAIL".
	/// </summary>
	private void FinishButtonClick(){

		QuiescenceTime = 0;
		finishCount--;
		if(finishCount < 0){
			finishCountLabel.text = "FAIL";
		}else{
			PlaySound((int)FISHCUTTINGSOUND.FINISH);
			finishCountLabel.text = "x "+finishCount;
			iTween.ShakePosition(shark01.gameObject, 
				iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
			iTween.ShakePosition(sharkHit.gameObject, 
				iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
			
			// finishLight is set only when the button prefab has a "FeverLight" sprite.
			if(finishLight != null)finishLight.enabled = !finishLight.enabled;
			
			StopCoroutine("KnifeEffect");
			StartCoroutine("KnifeEffect");
		}
	}
	
	/// <summary>
	/// Time limit for one fish. It clamps fishDelayTime to at least fishDelayMinTime and waits that
	/// long. If neither a cut nor the last line press stops it by name, the fish is missed: every
	/// line and button is locked, the combo is banked and reset, fever progress is lost, a second
	/// is taken from the clock and nextFish moves on.
	/// </summary>
	IEnumerator FishTimer(){
		fishDelayTime = Mathf.Max(fishDelayMinTime, fishDelayTime);
		
		float time = 0;
		while(fishDelayTime > time){
			time += Time.deltaTime;
			yield return null;
		}
		isRed = isYellow = isBlue = true;
		isLine01 = isLine02 = isLine03 = true;
		line01.enabled = line02.enabled = line03.enabled = false;
		knife01.enabled = knife02.enabled = knife03.enabled = false;
		
		scoreCount += GetComboToScore(comboCount);
		comboCount = 0;
		feverCount = 0;
		isPlay = false;
		seconds--;
		StartCoroutine("nextFish");
		
		yield return null;
	}
	
	/// <summary>
	/// Stores the final score, the elapsed time and the grade, then waits five seconds on the
	/// result message and loads the result scene. gameTime includes penalties; with maxSeconds 60
	/// and 12.5 seconds left it stores 47.5.
	/// </summary>
	IEnumerator moveSelectScene(){
		QuiescenceTime = 0;
		// Banks whatever combo is still open. On timeout, scoreCount and comboCount were already set
		// to 0 before this runs.
		scoreCount += GetComboToScore(comboCount);
		Debug.Log("grade : " + GetGrade(scoreCount) + ", " + scoreCount + ", " + isRed);
		
		Singleton<UserDataManager>.Instance.gameScore = scoreCount;
		Singleton<UserDataManager>.Instance.gameTime = maxSeconds - seconds;
		
		Debug.Log(GetGrade(scoreCount));
		Singleton<UserDataManager>.Instance.gameGrade = GetGrade(scoreCount);
		
		yield return new WaitForSeconds(5f);
		StopCoroutine("Particles");
		Application.LoadLevel("ResultScene");
	}
	
	/// <summary>
	/// Scrolls the fish panel down so fish itemIndex comes into place, then arms it with a random
	/// pattern. Offsets for indices 1 to 10 are set one by one because makeFishItem's early heights
	/// are uneven; for index 1, the 290 equals 100 minus -190.
	/// </summary>
	IEnumerator moveFishItem(int itemIndex){
		float itemPosOffY = 0f;
		// Locking the buttons here makes any press during the scroll go to Shake. The locks are
		// released only after setLine has armed the next fish.
		isRed = isBlue = isYellow = true;
		
		Debug.Log("itemIndex- "+itemIndex);
		switch(itemIndex){
		case 1:
			itemPosOffY = 290f;
			break;
		case 2 :
			itemPosOffY = 320;
			break;
		case 3 :
			itemPosOffY = 350;
			break;
		case 4 :
			itemPosOffY = 270;
			break;
		case 5 :
			itemPosOffY = 320;
			break;
		case 6 :
			itemPosOffY = 350;
			break;
		case 7 :
			itemPosOffY = 320;
			break;
		case 8 :
			itemPosOffY = 420;
			break;
		case 9 :
			itemPosOffY = 410;
			break;
		case 10 :
			itemPosOffY = 400;
			break;
		}
		
		// From index 7 on, makeFishItem spaces the fish 400 apart, so one offset serves every
		// index above 10.
		if(itemIndex > 10){itemPosOffY = 400;}
		
		PlaySound((int)FISHCUTTINGSOUND.MOVE);
		
		Vector3 endPos = new Vector3(
						fishItemPanel.transform.localPosition.x,
						fishItemPanel.transform.localPosition.y-itemPosOffY, 0);
		
		float time = 0;
		// time grows by 15 times the frame time, so Lerp's clamped t reaches 1 after about four
		// frames at 60 fps. The position then equals endPos exactly and the loop ends.
		while(endPos != fishItemPanel.transform.localPosition){
			time += Time.deltaTime * 15;
			fishItemPanel.transform.localPosition = 
				Vector3.Lerp(fishItemPanel.transform.localPosition, endPos, time);
			
			yield return new WaitForEndOfFrame();
		}
		setLine(UnityEngine.Random.Range(0,7));
		isRed = isBlue = isYellow = false;
	}
	
	/// <summary>
	/// Shows the finish knife, builds the finish button, swaps the music to the finish loop, then
	/// blinks the border and lamp every 0.05 s until isFinish goes false. FinishTime sets isFinish
	/// false on both outcomes and also stops this coroutine by name on success.
	/// </summary>
	IEnumerator finishAnimation()
	{
		yield return new WaitForSeconds(1.8f);
		finishKnife.enabled = true;
		yield return new WaitForSeconds(0.5f);
		
		MakeFinishButton();
		PlayBGStop();
		PlayFeverBGStop();
		PlayFinishBGSound((int)FISHCUTTINGSOUND.FINISHBG);
		StopCoroutine("FishTimer");
		
		finishObj.SetActive(true);
		
		while(isFinish){
			if(finishBoader!=null)finishBoader.spriteName = "finish_guage02";
			if(finishLamp != null)finishLamp.enabled = true;
			
			yield return  new WaitForSeconds(0.05f);
			
			if(finishBoader!=null)finishBoader.spriteName = "finish_guage01";
			if(finishLamp != null)finishLamp.enabled = false;
			
			yield return  new WaitForSeconds(0.05f);
		}
		
		yield return null;
	}
	
	
	/// <summary>
	/// Ends fever and restores the normal music and sprites. Invoke schedules it five seconds after
	/// fever starts, and redayFinish cancels that and calls it early. isFever is left true after
	/// feverAnimation is stopped, so the loop can run again at the next fever, and feverCount
	/// restarts at 0.
	/// </summary>
	void FeverEnd(){
		
		PlayFeverBGStop();
		PlayBGSound((int)FISHCUTTINGSOUND.BG);
		
		isFever = false;
		isFeverCheck = false;
		
		feverCount = 0;
		
		StopCoroutine("feverAnimation");
		
		isFever = true;
		
		star01.spriteName = listStar[0]; 
		barLeft.spriteName = listBar[3];
		barRight.spriteName = listBar[3];
		
		effectStar.atlas = fever01;
		effectStar.enabled = false;
	}
	
	/// <summary>
	/// Update starts this on the tenth cut in a row made outside fever. It schedules FeverEnd,
	/// switches to the fever music and shows effectStar, then loops through six 0.1 s frames (0.6 s
	/// per pass) that alternate the star, bar and effect sprites until it is stopped.
	/// </summary>
	IEnumerator feverAnimation(){
			
			// Invoke runs FeverEnd five seconds later whether or not this coroutine is still
			// running. redayFinish cancels it by name before the finish round.
			Invoke("FeverEnd", 5);
			PlayBGStop();
			PlayFeverBGSound((int)FISHCUTTINGSOUND.FEVER);
			
			effectStar.enabled = true;
			
			float delayTime = 0.1f;
			
			while(isFever){
				
				
				
				star01.spriteName = listStar[1];
				barLeft.spriteName = listBar[0];
				barRight.spriteName = listBar[0];
				effectStar.spriteName = listEffectStar[0];
				effectStar.atlas = fever01;
				
				yield return new WaitForSeconds(delayTime);
				
				star01.spriteName = listStar[0];
				barLeft.spriteName = listBar[1];
				barRight.spriteName = listBar[1];
				effectStar.spriteName = listEffectStar[1];
				
				yield return new WaitForSeconds(delayTime);
				
				star01.spriteName = listStar[1];
				barLeft.spriteName = listBar[2];
				barRight.spriteName = listBar[2];
				effectStar.spriteName = listEffectStar[2];
				
				yield return new WaitForSeconds(delayTime);
				
				star01.spriteName = listStar[0];
				barLeft.spriteName = listBar[0];
				barRight.spriteName = listBar[0];
				
				effectStar.atlas = fever02;
				effectStar.spriteName = listEffectStar[3];
				
				yield return new WaitForSeconds(delayTime);
				
				star01.spriteName = listStar[1];
				barLeft.spriteName = listBar[1];
				barRight.spriteName = listBar[1];
				effectStar.spriteName = listEffectStar[4];
				
				yield return new WaitForSeconds(delayTime);
				
				star01.spriteName = listStar[0];
				barLeft.spriteName = listBar[2];
				barRight.spriteName = listBar[2];
				effectStar.spriteName = listEffectStar[5];
				yield return new WaitForSeconds(delayTime);
			}
			
			yield return null;
	}
	
	/// <summary>
	/// Wrong-press penalty. It costs one second, vibrates, plays the error sound and jitters
	/// gamePanel and fishPanel for 0.2 s, then banks and resets the combo, clears fever progress
	/// and unlocks all three buttons.
	/// </summary>
	IEnumerator Shake(){
		
		StopCoroutine("CheckCombo");
		
		seconds--;

		float elapsed = 0.0f;
		Singleton<UserDataManager>.Instance.Vibration();
		PlaySound((int)FISHCUTTINGSOUND.WRONG_ANSWER);
		
		Vector3 originalCamPos = gamePanel.transform.position;
		Vector3 visionPanel = fishPanel.transform.position;

		while (elapsed < duration)
		{
			elapsed += Time.deltaTime;          
			float percentComplete = elapsed / duration;         
			// damper stays 1 for the first 75% of the shake, then falls linearly to 0. At 90%, for
			// example, it is 1 - (3.6 - 3) = 0.4.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
			
			// map value to [-0.5, 0.5]

			float x = UnityEngine.Random.value * 1.0f - 0.5f;
			float y = UnityEngine.Random.value * 1.0f - 0.5f;
			x *= magnitude * damper;
			y *= magnitude * damper;
			 
			gamePanel.transform.position = new Vector3(x, y, originalCamPos.z); 
			fishPanel.transform.position = new Vector3(x, y, visionPanel.z);
			yield return null;
		}
		 
		// The panels return to the world origin, not to the positions saved above, so both must
		// rest at the origin.
		gamePanel.transform.position = new Vector3(0f, 0f, 0f);
		fishPanel.transform.position = new Vector3(0f, 0f, 0f);
		
		scoreCount += GetComboToScore(comboCount);
		comboCount = 0;
		feverCount = 0;
		
		isRed = isYellow = isBlue = false;
		
	}
	
	/// <summary>
	/// Round clock, one step per frame while isTimer is true. Each frame it checks for timeout,
	/// updates the slider colour and warning, handles the idle hint, and then subtracts frame time.
	/// A penalty that takes seconds below zero is caught by the timeout check on the next frame.
	/// </summary>
	IEnumerator Timer(){
		
		while(isTimer){
			// On timeout it stops the per-fish timer and any pending nextFish, locks all buttons
			// and zeroes both scoreCount and comboCount, so a timed-out round is graded on a score
			// of 0.
			if(seconds <= 0.02){
				PlayTimeStop();
				seconds = 0f;
				timeSlider.sliderValue = 0f;
				ui.UpdateMessage("Time Out");
				StopCoroutine("FishTimer");
				StopCoroutine("nextFish");
				PlaySound((int)FISHCUTTINGSOUND.FINISH_FAIL);
				isTimer = false;
				isFinish = false;
				isFever = false;
				isFeverCheck = false;
				isBlue = isRed = isYellow = true;
				scoreCount = 0;
				comboCount = 0;
				StartCoroutine("moveSelectScene");
				break;
			}
			// The slider turns yellow between 20 and 5 seconds. Below 5 it turns red, and the
			// ticking sound plays and timeObj shakes every frame.
			if(seconds < 20 && seconds > 5){
				timeSlider.foregroundWidget.color = Color.yellow;
			}
			if(seconds<5){
				PlayTimeSound((int)FISHCUTTINGSOUND.TIME);
				iTween.ShakePosition(timeObj, 
				iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
				timeSlider.foregroundWidget.color = new Color(255,0,0,1);
			}
			// Past 5 idle seconds the push hint starts once. Below 5 it is hidden every frame and
			// its scale is reset.
			if(QuiescenceTime>5 && !isQuiescence){
				isQuiescence = true;
				push.enabled = true;
				StartCoroutine("PushEffect");
			}else if(QuiescenceTime<5)
			{
				isQuiescence = false;
				push.enabled = false;
				StopCoroutine("PushEffect");
				push.transform.localScale = new Vector3(1,1,1);
			}
			QuiescenceTime+=Time.deltaTime;
			seconds -= Time.deltaTime;
			// Abs turns a small overshoot past zero into a small positive value, which the timeout
			// check then catches on the next frame. For example, 0.021 minus a 0.03 s frame gives
			// 0.009.
			seconds = Mathf.Abs(seconds);
			// For example, 30 seconds left of 60 sets the slider to 0.5.
			timeSlider.sliderValue =  seconds / maxSeconds;
			
			yield return null;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Drains the finish gauge by 0.3 per second, about 3.3 s from a full 1.0, and decides the
	/// finish round when fillAmount reads exactly 0. Success needs finishCount to be exactly 0: it
	/// banks the combo, adds 5, plays the finish effect and switches Update to the split-shark
	/// pose. Any other count fails. Both outcomes destroy the button, close input and go to
	/// moveSelectScene.
	/// </summary>
	IEnumerator FinishTime(){
		
		while(isFinishTimer){
			if(finishBoader.fillAmount == 0){
				isRight = false;
				StopCoroutine("FinishEffect");
				
				isFinishTimer = false;
				Destroy(finishObj);
				if(finishCount == 0){
					gamebg.color = Color.white;
					ui.UpdateMessage("FINISH SUCCESS");
					StartCoroutine("Particles");
					scoreCount += GetComboToScore(comboCount);
					comboCount = 0;
					scoreCount += 5;
					finishKnife.enabled = false;
					finishEffect.enabled = true;
					finishEffect.transform.localScale = new Vector3(0.9f,0.9f,0.9f);
					yield return new WaitForSeconds(0);
					finishEffect.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
					yield return new WaitForSeconds(0.05f);
					finishEffect.transform.localScale = new Vector3(1.4f,1.4f,1.4f);
					yield return new WaitForSeconds(0.1f);
					finishEffect.enabled = false;
					
					isFinishPlay = true;
					isBlue = isRed = isYellow = true;
					isTimer = false;
					isFinish = false;
					isFever = false;
					isFeverCheck = false;
				
					PlaySound((int)FISHCUTTINGSOUND.FINISH_SUCCESS);
					
					StopCoroutine("finishAnimation");
					StartCoroutine("moveSelectScene");
				}else{
					ui.UpdateMessage("FINISH FAIL");
					gamebg.color = Color.red;
					isTimer = false;
					isFinish = false;
					isFever = false;
					isFeverCheck = false;
					PlaySound((int)FISHCUTTINGSOUND.FINISH_FAIL);
					StartCoroutine("moveSelectScene");
				}
				break;
			}
			finishBoader.fillAmount-=0.3f*Time.deltaTime;
			// Below 0.3 the background starts flashing through FinishEffect, and isRight keeps
			// that from being restarted every frame.
			if((finishBoader.fillAmount<0.3) && !isRight)
			{
				isRight = true;
				StartCoroutine("FinishEffect");
			}
			yield return null;
		}
		yield return null;
	}
	
	IEnumerator FinishEffect(){
		while(isRight){
			gamebg.color = Color.red;
			yield return new WaitForSeconds(0.05f);
			gamebg.color = Color.white;
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	IEnumerator PushEffect(){
		while(isQuiescence){
			LeanTween.scale(push.gameObject, new Vector3(1.5f,1.5f,1.5f), 1f);
			yield return new WaitForSeconds(1f);
			LeanTween.scale(push.gameObject, new Vector3(1f,1f,1f), 1f);
			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// index is a FISHCUTTINGSOUND value. These helpers send clips to separate channels of
	/// sceneAudioController: one-shots, the main, fever and finish background loops, and the time
	/// sound.
	/// </summary>
	void PlaySound(int index){

		sceneAudioController.PlayOneShot(sceneAudioController.AudioDatas[index].clip);
	}

	void PlayBGSound(int index){
		sceneAudioController.MainBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}

	void PlayBGStop(){
		sceneAudioController.MainBgStop();
	}

	void PlayFeverBGSound(int index){
		sceneAudioController.FeverBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}

	void PlayFeverBGStop(){
		sceneAudioController.FeverBgStop();
	}

	void PlayFinishBGSound(int index){
		sceneAudioController.FinishBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}

	void PlayFinishBGStop(){
		sceneAudioController.FinishBgStop();
	}
	

	void PlayTimeSound(int index){
		sceneAudioController.TimePlayOneShot(sceneAudioController.AudioDatas[index].clip);
	}

	void PlayTimeStop(){
		sceneAudioController.TimeStop();
	}
	
	/// <summary>
	/// Banks comboCount into scoreCount once comboTime (0.7 s) has passed since it started, then
	/// resets the combo. Update starts it after each cut, and nextFish and Shake stop it by name.
	/// </summary>
	IEnumerator CheckCombo(){
		float time = 0.0f;
		isCombo = true;
		while(isCombo){
			if(comboTime<time){
				
				scoreCount += GetComboToScore(comboCount);
				comboCount = 0;
				isCombo = false;
				break;
			}
			time+=Time.deltaTime;
			yield return null;
		}
		yield return null;
	}
	
	/// <summary>
	/// Checks the thresholds from best to worst and returns the first one met, so gradeMinScores is
	/// expected to run highest first. With gradeMinScores[0] = 30 and [1] = 20, a score of 25 gives
	/// A and 30 gives S. Any score below gradeMinScores[5] gives F.
	/// </summary>
	public string GetGrade(float score){
		if(score >= gradeMinScores[0]) return "S";
		if(score >= gradeMinScores[1]) return "A";
		if(score >= gradeMinScores[2]) return "B";
		if(score >= gradeMinScores[3]) return "C";
		if(score >= gradeMinScores[4]) return "D";
		if(score >= gradeMinScores[5]) return "E";
		return "F";
	}
	
	/// <summary>
	/// Bonus per full group of four combo hits, found by comboCount / 4 with integer division: 3
	/// gives 0, 9 gives 2 (quotient 2) and 16 gives 5. A full 40-hit combo scores 25, not the 20
	/// listed for quotient 10. Quotients above 10 match no case and give 0, but with forty fish the
	/// combo cannot pass 40.
	/// </summary>
	private int GetComboToScore(int comboCount){
			int comboScore = 0;
		
			switch(comboCount/4){
			case 1 : comboScore = 1; break;
			case 2 : comboScore = 2; break;
			case 3 : comboScore = 4; break;
			case 4 : comboScore = 5; break;
			case 5 : comboScore = 8; break;
			case 6 : comboScore = 10; break;
			case 7 : comboScore = 12; break;
			case 8 : comboScore = 14; break;
			case 9 : comboScore = 16; break;
			case 10 : comboScore = 20; break;
			}
			
			if(comboCount == 40)
				comboScore = 25;
			
			return comboScore;
	}
}
