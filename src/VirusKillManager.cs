/*
 * Runs one round of a colour-matching tap game built on NGUI sprites, with LeanTween and iTween
 * for motion. Five tagged monsters appear. Each colour press looks for the first monster with the
 * matching tag: a hit kills it, and a miss shakes the camera and costs a second. Coroutines
 * started by name share flags that gate input and loops. Timer counts down, CheckCombo turns
 * streaks into bonus points, and monsterRefresh respawns the wave or, after stageMaxCount waves,
 * spawns a king for the finish phase (redayFinish, finishAnimation, FinishTime). A timeout, a
 * finish success and a finish failure all end in moveSelectScene, which stores the result in
 * UserDataManager and loads the result scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class VirusKillManager : MonoBehaviour
{


	/// <summary>
	/// The Play* helpers use these values as indices into sceneAudioController.AudioDatas, so the
	/// member order must match that clip list; inserting or reordering a member shifts every sound
	/// after it.
	/// </summary>
	private enum VIRUSSOUND
	{
		BUTTON,
		FINISHM,
		ANSWER,
		WRONG_ANSWER,
		SUCCESS,
		BG,
		FEVER,
		FINISHBG,
		FINISH_SUCCESS,
		FINISH_FAIL,
		FINISH_MOVE,
		TIME
	}
	/// <summary>바이러스 효과</summary>
	private List<GameObject> particles = new List<GameObject>();
	/// <summary>
	/// Descending score thresholds that GetGrade reads at indices 0 to 5; the array needs at least
	/// six entries, from the S bound down to the E bound.
	/// </summary>
	public float[] gradeMinScores;
	public GameUiManager ui ;
	public UISprite finishEffect;
	public UISprite finishText;
	public UISprite boardFinish ;
	public GameObject timeObj;
	public SpriteRenderer bg;
	public SpriteRenderer killBg ;
	/// <summary>
	/// Camera shake length in seconds and peak offset in world units, both read by Shake.
	/// </summary>
	static float duration = 0.2f;
	static float magnitude = 0.1f;
	/// <summary>
	/// QuiescenceTime counts seconds since the last accepted press; Timer shows the push hint once
	/// it passes 5, and isQuiescence keeps PushEffect from being restarted every frame.
	/// </summary>
	private bool isQuiescence;
	private float QuiescenceTime;
	public UISprite push;
	
	public GameObject particle;
	public GameObject particlePanel;
	public UISceneAudioController sceneAudioController;
	
	static string BLUE = "blue";
	static string RED = "red";
	static string YELLOW = "yellow";
	static string KING = "king";
	static string FINISH = "finish";
	
	
	static string M_BLUE = "m_blue";
	static string M_RED = "m_red";
	static string M_YELLOW = "m_yellow";
	static string M_KING = "m_king";
	
	/// <summary>
	/// Exclusive upper bound for a normal monster's random type, so types 0, 1 and 2 are drawn and
	/// mapped to a tag and sprite by makeMonster's switch.
	/// </summary>
	static int MONSTER_CLOR_MAX_COUNT = 3;


	
	public Camera camera2D = null;
	public GameObject gamePanel;
	public GameObject nguiBgPrefab;
	private GameObject nguiBg;
	private UISprite scoreBg;
	private UISprite barRight;
	private UISprite barLeft;
	private UISprite effectStar;
	private UISprite star01;
	private UISprite star02;
	private UISprite finishLight;
	private UIAtlas fever01;
	private UIAtlas fever02;
	
	/// <summary>
	/// Loop guard for feverAnimation. It starts true, and FeverEnd sets it back to true after
	/// stopping the loop, so only Timer and FinishTime leave it false.
	/// </summary>
	private bool isFever = true;
	private bool isCombo = false;
	private int comboCount = 0;
	private int feverCount = 0;
	/// <summary>
	/// isFeverCheck marks a running fever; feverCount counts hits outside a fever, and reaching 17
	/// starts one.
	/// </summary>
	private bool isFeverCheck = false;
	private float comboTime = 1f;
	/// <summary>
	/// Multiplier during a fever: a hit adds comboCount * itemScore * feverScore to totalScore,
	/// e.g. combo 3 gives 300 normally and 600 in a fever.
	/// </summary>
	private int feverScore = 2;
	
	private List<string> listStar = new List<string>();
	private List<string> listBar = new List<string>();
	private List<string> listEffectStar = new List<string>();
	
	public GameObject finishButtonPrefab;
	private GameObject finishObj;
	private UISprite finishBoader;
	private UISprite finishLamp;
	public UILabel finishCountLabel;
	
	/// <summary>
	/// isFinish keeps the finish blink loop running; isTimer lets colour presses through and keeps
	/// Timer counting.
	/// </summary>
	private bool isFinish = true;
	private bool isTimer = false;
	
	public UISlider timeSlider;
	private bool isRed = false;
	private bool isYellow = false;
	private bool isBlue = false;
	
	/// <summary>
	/// FinishTime counts success only when this reaches exactly 0, so with 15 the player needs
	/// exactly 15 presses; a 16th makes it negative and the round fails.
	/// </summary>
	public int finishCount = 15;
	public float seconds = 30.0f;
	public float maxSeconds = 30.0f;
	
	public float finishSeconds = 3.0f;
	public float finishMaxSeceonds = 3.0f;
	
	private bool isFinishTimer = true;
	
	
	public UILabel scoreLabel;
	/// <summary>
	/// totalScore collects combo-weighted points in monsterCheck. scoreCount is the value saved as
	/// the result: one point per kill, plus GetComboToScore bonuses, plus 5 for a finish success.
	/// </summary>
	private int totalScore = 0;
	public int itemScore = 100;
	private int scoreCount = 0;
	
	public GameObject monsterPrefab;
	public GameObject effectPrefab;
	/// <summary>
	/// monsters and effects are parallel lists: the effect at each index belongs to the monster at
	/// that index, and both are looked up or removed together.
	/// </summary>
	private List<GameObject> monsters = new List<GameObject> ();
	private List<GameObject> effects = new List<GameObject> ();
	/// <summary>
	/// Five fixed spawn positions filled in Init; makeMonster indexes this list by its loop
	/// counter.
	/// </summary>
	private List<Vector3> monsterPosition = new List<Vector3> ();
	private int stageCount = 0;
	public int stageMaxCount = 5;
	/// <summary>
	/// Monsters per wave. makeMonster reads monsterPosition[i] and tweens monsters[0] to
	/// monsters[4], so this must be exactly 5.
	/// </summary>
	public int count = 5;
	public GameObject buttonPrefab;
	private bool isRight = false;

	/// <summary>
	/// Colour picked by the last press. monsterCheck compares it with each monster's tag, and the
	/// dying sprite name is built from it; making a king sets it to the king tag.
	/// </summary>
	private string currentColor = string.Empty;

	
	/// <summary>
	/// Awakes this instance.
	/// </summary>
	void Awake ()
	{
		ui = GetComponent<GameUiManager> ();

	}
	
	void Start ()
	{
		Screen.SetResolution (720, 1280, true);
		PlayBGSound ((int)VIRUSSOUND.BG);
		// Order matters: Init builds the HUD, monsters and particles before GameStart starts
		// Timer, which reads the slider and push sprite every frame.
		Init ();
		StartCoroutine ("GameStart");
	}
	
	
	/// <summary>
	/// Loops until moveSelectScene stops it, replaying the five particle objects from Init one
	/// after another at random local positions inside fixed bands; particles must hold at least
	/// five entries.
	/// </summary>
	IEnumerator Particles()
	{
		while(true)
		{
			particles[0].transform.localPosition = new Vector3(Random.Range(-100f, -200f), Random.Range(50f, 150f), 0);
			particles[0].SetActive(true);
			particles[0].GetComponent<ParticleSystem> ().Play ();
			yield return new WaitForSeconds (0.1f);
			particles[0].GetComponent<ParticleSystem> ().Stop ();
			
			particles[1].transform.localPosition = new Vector3(Random.Range(-100f, -200f), Random.Range(380f, 480f), 0);
			particles[1].SetActive(true);
			particles[1].GetComponent<ParticleSystem> ().Play ();
			yield return new WaitForSeconds (0.2f);
			particles[1].GetComponent<ParticleSystem> ().Stop ();
			
			particles[2].transform.localPosition = new Vector3(Random.Range(100f, 200f), Random.Range(370f, 480f), 0);
			particles[2].SetActive(true);
			particles[2].GetComponent<ParticleSystem> ().Play ();
			yield return new WaitForSeconds (0.1f);
			particles[2].GetComponent<ParticleSystem> ().Stop ();
			
			particles[3].transform.localPosition = new Vector3(Random.Range(150f, 280f), Random.Range(50f, 150f), 0);
			particles[3].SetActive(true);
			particles[3].GetComponent<ParticleSystem> ().Play ();
			yield return new WaitForSeconds (0.1f);
			particles[3].GetComponent<ParticleSystem> ().Stop ();
			
			particles[4].transform.localPosition = new Vector3(Random.Range(50f, 150f), Random.Range(370f, 480f), 0);
			particles[4].SetActive(true);
			particles[4].GetComponent<ParticleSystem> ().Play ();
			yield return new WaitForSeconds (0.1f);
			particles[4].GetComponent<ParticleSystem> ().Stop ();
		}	
	}
	
	
	IEnumerator GameStart ()
	{
		// Colour presses are ignored until isTimer is set here, about 1.5 seconds after Start.
		yield return new WaitForSeconds (0.5f);
		ui.UpdateGameStart ("GAME START");
		yield return new WaitForSeconds (1.0f);
		isTimer = true;
		StartCoroutine ("Timer");
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		
        // The Android back key leaves the round for a mode scene chosen by the stored game mode (1
        // or any other value); no result is saved on this path.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			int value = Singleton<UserDataManager>.Instance.GetGameMode();
			if (value == 1) {
				Application.LoadLevel ("StroyMode");
			} else {
				Application.LoadLevel ("FreeMode");
	
			}
		}
	}
	
	/// <summary>
	/// Builds the board once: the fever HUD from nguiBgPrefab, the sprite name lists used by
	/// feverAnimation and FeverEnd, the spawn positions, the first wave and five hidden particle
	/// objects.
	/// </summary>
	void Init ()
	{
		nguiBg = NGUITools.AddChild (gamePanel, nguiBgPrefab);
		UILabel nguiBgLabel = nguiBg.GetComponentInChildren<UILabel>();
		nguiBgLabel.enabled = false;
		finishCountLabel.text = "x " + finishCount;
		
		listStar.Add ("star_01");
		listStar.Add ("star_02");
		listBar.Add ("guide_fever_01");
		listBar.Add ("guide_fever_02");
		listBar.Add ("guide_fever_03");
		listBar.Add ("guide_normal");
		listEffectStar.Add ("fever_01");
		listEffectStar.Add ("fever_02");
		listEffectStar.Add ("fever_03");
		listEffectStar.Add ("fever_04");
		listEffectStar.Add ("fever_05");
		listEffectStar.Add ("fever_06");
		
		monsterPosition.Add (new Vector3 ( 0f, 150f, 0));
		monsterPosition.Add (new Vector3 (-150f, 30f, 0));
		monsterPosition.Add (new Vector3 (-100f, -180f, 0));
		monsterPosition.Add (new Vector3 (180f,   0f, 0));
		monsterPosition.Add (new Vector3 (110f, -200f, 0));
		
		
		UISprite[] billBoard = nguiBg.GetComponentsInChildren<UISprite> ();
		
		// Child sprites are matched by GameObject name. If a name changes in the prefab, the
		// matching field stays null and the fever code that uses it fails.
		foreach (UISprite uis in billBoard) {
			if (uis.name == "Fever_Left") {
				barLeft = uis;
			} else if (uis.name == "Fever_Right") {
				barRight = uis;
			} else if (uis.name == "fever_effect_Star") {
				effectStar = uis;
			} else if (uis.name == "Fever_Star01") {
				star01 = uis;
			} else if (uis.name == "Fever_Star02") {
				star02 = uis;
			} else if (uis.name == "Score_BG") {
				scoreBg = uis;
			}
				
		}
		
		scoreBg.enabled = false;
		fever01 = Resources.Load<UIAtlas> ("Images/2D_Images/common/Common_Fever_Effect_00") as UIAtlas;
		fever02 = Resources.Load<UIAtlas> ("Images/2D_Images/common/Common_Fever_Effect_01") as UIAtlas;
		
		makeMonster ();
		
		// The particles start inactive; the Particles coroutine moves, shows and plays them after
		// a finish success.
		for (int i = 0; i < 5; i++)
		{
			GameObject particlesMake = NGUITools.AddChild(particlePanel, particle);
			particlesMake.transform.parent = particlePanel.transform;
			particlesMake.transform.localScale = new Vector3(1f, 1f, 1f);
			particlesMake.transform.position = new Vector3(0f, 0f, 0f);
			particlesMake.SetActive(false);
			Debug.Log(particlesMake.name);
			particles.Add(particlesMake);
		}
	}
	
	/// <summary>
	/// Sets an existing monster's tag and sprite from a type value, and any value without a case
	/// becomes red. Only the king case also sets currentColor.
	/// </summary>
	GameObject makeMonster (GameObject monster, int type)
	{
		string tag = string.Empty;
		string spriteName = string.Empty;
		
		switch (type) {
		case (int)GameData.FruitType.RED :
			tag = VirusKillManager.RED;
			spriteName = VirusKillManager.M_RED;
			break;
		case (int)GameData.FruitType.YELLOW :
			tag = VirusKillManager.YELLOW;
			spriteName = VirusKillManager.M_YELLOW;
			break;
		case (int)GameData.FruitType.BLUE :
			tag = VirusKillManager.BLUE;
			spriteName = VirusKillManager.M_BLUE;
			break;
		case (int)GameData.FruitType.KING :
			tag = VirusKillManager.KING;
			spriteName = VirusKillManager.M_KING;
			currentColor = tag;
			break;
		default :
			tag = VirusKillManager.RED;
			spriteName = VirusKillManager.M_RED;
			break;
		}
		
		monster.tag = tag;
		monster.GetComponent<UISprite> ().spriteName = spriteName;
		
		return monster;
	}
	
	void RedButtonClick ()
	{
		// A press counts only while the timer runs and this colour's flag is clear. The flag stays
		// set until a kill, Shake or a refresh clears it, so repeated presses are blocked until
		// then.
		if (!isRed && isTimer) {
			QuiescenceTime = 0;
			PlaySound ((int)VIRUSSOUND.BUTTON);
			isRed = true;

			// Only the first raised flag starts monsterCheck. A second colour pressed before the
			// check runs only sets its flag, and monsterCheck then prefers red, then yellow, then
			// blue.
			if(!isYellow && !isBlue)
			{
				StartCoroutine("monsterCheck");
			}
		}	
	}
	
	void YellowButtonClick ()
	{
		if(!isYellow && isTimer)
		{
			QuiescenceTime = 0;
			PlaySound ((int)VIRUSSOUND.BUTTON);
			isYellow = true;
			
			if(!isRed && !isBlue)
			{
				StartCoroutine("monsterCheck");
			}
		}
	}
	
	void BlueButtonClick ()
	{
		if(!isBlue && isTimer)
		{
			QuiescenceTime = 0;
			PlaySound ((int)VIRUSSOUND.BUTTON);
			isBlue = true;
			
			if(!isRed && !isYellow)
			{
				StartCoroutine("monsterCheck");
			}	        
		}		
	}
	
	/// <summary>
	/// Each press in the finish phase spends one of finishCount and shrinks the king, which by then
	/// is the only monster, at index 0.
	/// </summary>
	void FinishButtonClick ()
	{
		QuiescenceTime = 0;
		finishCount --;
		GameObject target = monsters [0];
		if (finishCount < 0) {
			target.GetComponent<UISprite> ().spriteName = "m_king";
			finishCountLabel.text = "FAIL";
		} else {
			PlaySound ((int)VIRUSSOUND.FINISHM);
			finishCountLabel.text = "x " + finishCount;
			if (finishLight != null)
				finishLight.enabled = !finishLight.enabled;
			iTween.ShakePosition (target, iTween.Hash ("x", 0.05f, "y", 0.05f, "time", 0.1f));
			// Scale drops by 0.12 per press from the king's 2.2, e.g. 15 presses leave 2.2 - 1.8 =
			// 0.4; the z scale becomes 0.
			target.transform.localScale = new Vector3 (target.transform.localScale.x - 0.12f, target.transform.localScale.y - 0.12f, 0);
			// The sprite follows the lamp toggled above, so the king alternates between its dying
			// and normal look on each press.
			if (finishLight.enabled == false) {
					target.GetComponent<UISprite> ().spriteName = "m_king_die";
			} else {
					target.GetComponent<UISprite> ().spriteName = "m_king";
			}
		}
		
	}

	/// <summary>
	/// Adds the pending combo bonus, then stores the score, seconds used and grade for the result
	/// scene. It waits 5 seconds so the end message and effects can play before the scene loads.
	/// </summary>
	IEnumerator moveSelectScene()
	{
		QuiescenceTime = 0;
		scoreCount += GetComboToScore (comboCount);
		Debug.Log ("grade : " + GetGrade(scoreCount) +", "+ scoreCount + ", " + isRed);
		
		Singleton<UserDataManager>.Instance.gameScore = scoreCount;
		// Time used is maxSeconds minus the time left, so a timeout, which sets seconds to 0,
		// records the full maxSeconds.
		Singleton<UserDataManager>.Instance.gameTime = maxSeconds - seconds;
		Singleton<UserDataManager>.Instance.gameGrade =  GetGrade(scoreCount);
		yield return new WaitForSeconds(5f);
		StopCoroutine("Particles");
		Application.LoadLevel("ResultScene");	
	}
	
	
	
	/// <summary>
	/// Spawns a wave of count monsters at the fixed positions, each with a hidden hit effect at the
	/// same spot, and grows each monster from scale 0.1 to 1.
	/// </summary>
	void makeMonster ()
	{	
		for (int i = 0; i < count; i++) {
			GameObject objMonster = NGUITools.AddChild (gamePanel, monsterPrefab);
			GameObject objEffect = NGUITools.AddChild (gamePanel, effectPrefab);
			objMonster.transform.parent = this.transform;
			objEffect.transform.parent = this.transform;
			
			objMonster.transform.localScale = new Vector3 (0.1f, 0.1f, 0.1f);
			objEffect.transform.localScale = new Vector3 (1f, 1f, 0f);
			objMonster.transform.localPosition = monsterPosition [i];
			
			objEffect.transform.localPosition = monsterPosition [i];
			objEffect.SetActive (false);
			
			// Random.Range with int arguments excludes the upper bound, giving 0 to 2.
			int type = Random.Range (0, VirusKillManager.MONSTER_CLOR_MAX_COUNT);
			monsters.Add (makeMonster (objMonster, type));
			effects.Add (objEffect);
		}
		
		// These fixed indices hold only if the lists were empty before this call and count is 5.
		LeanTween.scale (monsters [0].gameObject, new Vector3 (1f, 1f, 1f), 0.2f).setEase (LeanTweenType.easeSpring);
		LeanTween.scale (monsters [1].gameObject, new Vector3 (1f, 1f, 1f), 0.2f).setEase (LeanTweenType.easeSpring);
		LeanTween.scale (monsters [2].gameObject, new Vector3 (1f, 1f, 1f), 0.2f).setEase (LeanTweenType.easeSpring);
		LeanTween.scale (monsters [3].gameObject, new Vector3 (1f, 1f, 1f), 0.2f).setEase (LeanTweenType.easeSpring);
		LeanTween.scale (monsters [4].gameObject, new Vector3 (1f, 1f, 1f), 0.2f).setEase (LeanTweenType.easeSpring);
        
	}
	
	/// <summary>
	/// Runs after a wave is cleared. It flashes killBg for 0.3 s and unlocks the colour buttons. It
	/// then either spawns the next wave and restarts the combo window, or, after stageMaxCount
	/// waves, spawns the king and starts the finish phase.
	/// </summary>
	IEnumerator monsterRefresh ()
	{
		StopCoroutine ("CheckCombo");
		PlaySound ((int)VIRUSSOUND.ANSWER);
		killBg.enabled = true;
		bg.enabled = false;
		yield return new WaitForSeconds(0.3f);	
		killBg.enabled = false;
		bg.enabled = true;
		
		isRed = isBlue = isYellow = false;
		stageCount ++;
		if(stageCount >= stageMaxCount)
		{
			// The king's effect and the king go into empty lists, so both sit at index 0, where
			// FinishButtonClick and gameFinish look for them.
			GameObject ePrefab = NGUITools.AddChild (gamePanel, effectPrefab);
			ePrefab.transform.parent = this.transform;
			ePrefab.transform.localScale = new Vector3(2.2f, 2.2f, 0f);
			ePrefab.transform.position = new Vector3(0f,  -0.1f, 0f);
			ePrefab.SetActive (false);
			effects.Add (ePrefab);
			
			
			
			GameObject prefab = NGUITools.AddChild (gamePanel, monsterPrefab);
			prefab.transform.parent = this.transform;
			prefab.transform.localScale = new Vector3(2.2f, 2.2f, 1f);
			prefab.transform.position = new Vector3(0f, -0.1f, 0f);
			int type = (int)GameData.FruitType.KING;
			Debug.Log(type);
			monsters.Add(makeMonster(prefab, type));

			
			yield return new WaitForSeconds (0.2f);
			StartCoroutine("redayFinish");
		}else
		{
			StartCoroutine ("CheckCombo");
			makeMonster ();
		}
		

		
	}

	/// <summary>
	/// Ends the normal phase: stops the countdown and its sound, hides the slider, slides the
	/// button bar 250 units down, then shows the finish banner and starts finishAnimation.
	/// </summary>
	IEnumerator redayFinish ()
	{
		PlayTimeStop ();
		isRed = isYellow = isBlue = false;
		timeSlider.gameObject.SetActive(false);
		StopCoroutine ("Timer");
		
		yield return new WaitForSeconds (1.0f);
		 
		float itemPosOffY = 250;

        Vector3 endPos = new Vector3(buttonPrefab.transform.localPosition.x, buttonPrefab.transform.localPosition.y - itemPosOffY, 0);

        float time = 0;

        // Each frame lerps from the current position with a growing t, so the movement eases out.
        // The loop ends by the time t reaches 1, about one second, because Lerp then returns
        // endPos exactly.
        while (endPos != buttonPrefab.transform.localPosition) {
            time += Time.deltaTime * 1f;
            buttonPrefab.transform.localPosition = Vector3.Lerp (buttonPrefab.transform.localPosition, endPos, time);
            yield return new WaitForEndOfFrame ();
        }
        
        boardFinish.enabled = true;

        // Banner and text move in to x 0 and leave for x -7 after 1.2 s. finishAnimation waits 1.8
        // s, so the button appears after they have gone.
        LeanTween.move(finishEffect.gameObject, new Vector3(0, 0.6f, 0), 0.5f).setEase(LeanTweenType.easeSpring);
        PlaySound((int)VIRUSSOUND.FINISH_MOVE);
        LeanTween.move(finishText.gameObject, new Vector3(0, 0.6f, 0), 0.5f).setEase(LeanTweenType.easeSpring).setDelay(0.2f);
        LeanTween.move(finishEffect.gameObject, new Vector3(-7, 0.6f, 0), 0.5f).setEase(LeanTweenType.easeSpring).setDelay(1.2f);
        LeanTween.move(finishText.gameObject, new Vector3(-7, 0.6f, 0), 0.5f).setEase(LeanTweenType.easeSpring).setDelay(1.2f);
		
		StartCoroutine ("finishAnimation");
	}
	
	/// <summary>
	/// Builds the finish button and wires its Button child to call FinishButtonClick on this object
	/// through UIButtonMessage. It keeps the Border, FinishLamp and FeverLight sprites for
	/// draining, blinking and toggling, then starts the drain in FinishTime.
	/// </summary>
	void MakeFinishButton ()
	{
		finishCountLabel.enabled = true;
		finishObj = NGUITools.AddChild (gamePanel, finishButtonPrefab);
		finishObj.SetActive (true);
		finishObj.transform.localPosition = new Vector3 (0f, -400f, 100f);
		finishObj.transform.localScale = new Vector3 (0.8f, 0.8f, 1);
		UISprite[] finishsprites = finishObj.GetComponentsInChildren<UISprite> ();
		
		foreach (UISprite uis in finishsprites) {
			
			if (uis.name == "Button") {
				UIButtonMessage ubm = uis.GetComponent<UIButtonMessage> ();
				ubm.target = gameObject;
				ubm.functionName = "FinishButtonClick";
			} else if (uis.name == "Border") {
				finishBoader = uis;
			} else if (uis.name == "FinishLamp") {
				finishLamp = uis;
			} else if (uis.name == "FeverLight") {
				finishLight = uis;
			}
		}
		
		StartCoroutine ("FinishTime");
	}
	

	/// <summary>
	/// Judges one press: finds the first monster whose tag equals the picked colour and kills it,
	/// adding combo and fever points, or starts a miss shake when none match.
	/// </summary>
	IEnumerator monsterCheck()
	{
		// Waiting one frame lets presses of other colours in the same frame set their flags before
		// the colour is chosen.
		yield return null;

		bool isSetColor = false;

		// When all three flags are set, as Timer and FinishTime do to lock input, no colour is
		// picked and the check does nothing.
		if(isRed && isYellow && isBlue)
		{

		} else if (isRed) {
			currentColor = VirusKillManager.RED;
			isSetColor = true;
		} else if (isYellow) {
			currentColor = VirusKillManager.YELLOW;
			isSetColor = true;
		} else if(isBlue) {
			currentColor = VirusKillManager.BLUE;
			isSetColor = true;
		}

		if (isSetColor) {
			int searchCount = 0;
			// searchCount ends equal to monsters.Count only when no tag matched, because a match
			// resets it to 0 before breaking.
			for (int i = 0; i < monsters.Count; i++) {
				
				string currentTag = monsters [i].tag;
				searchCount ++;
				if (currentColor == currentTag) {
					StopCoroutine ("CheckCombo");
					ui.UpdateCombo (++comboCount);
					scoreCount ++;
					// Outside a fever each hit raises feverCount, which Shake and FeverEnd reset.
					// The 17th hit since then starts a fever unless the king phase has begun.
					if (!isFeverCheck) {
						feverCount ++;
						totalScore += (comboCount * itemScore);
					} else {
						totalScore += (comboCount * itemScore * feverScore);
					}
					
					if (!isFeverCheck && feverCount == 17 && stageCount < stageMaxCount) {
						isFeverCheck = true;
						StartCoroutine ("feverAnimation");
					}
					
					searchCount = 0;
					StartCoroutine ("monsterDieEffect", i);
					break;
				}
				
			}

			// A miss plays the wrong sound and starts Shake; otherwise the one-second combo window
			// in CheckCombo restarts.
			if(searchCount == monsters.Count && monsters.Count != 0)
			{
				PlaySound ((int)VIRUSSOUND.WRONG_ANSWER);
				Debug.Log("Shake()");
				searchCount = 0;
				StartCoroutine("Shake");
			}else
			{
				StartCoroutine ("CheckCombo");
			}
		}

	}
	
	/// <summary>
	/// Success ending: plays the king's death frames every 0.06 s, removes it from both lists and
	/// hands over to moveSelectScene.
	/// </summary>
	IEnumerator gameFinish ()
	{
		PlaySound ((int)VIRUSSOUND.SUCCESS);
		GameObject selectMonster = monsters [0];
		// The sprite name is built from currentColor, which creating the king set to its tag
		// unless a later press changed it.
		selectMonster.GetComponent<UISprite> ().spriteName = "m_" + currentColor + "_die";
		GameObject selectEffect = effects [0];
		selectEffect.SetActive (true);
		
		yield return new WaitForSeconds (0.06f);
		selectEffect.GetComponent<UISprite> ().spriteName = "effect_02";
		
		yield return new WaitForSeconds (0.06f);
		selectEffect.GetComponent<UISprite> ().spriteName = "effect_03";
		
		yield return new WaitForSeconds (0.06f);
		selectEffect.GetComponent<UISprite> ().spriteName = "effect_04";
		
		yield return new WaitForSeconds (0.06f);
		selectEffect.GetComponent<UISprite> ().spriteName = "effect_05";
		
		yield return new WaitForSeconds (0.06f);
		selectEffect.GetComponent<UISprite> ().spriteName = "effect_06";
		
		yield return new WaitForSeconds (0.06f);
		DestroyObject (monsters [0]);
		DestroyObject (effects [0]);
		monsters.RemoveAt (0);
		effects.RemoveAt (0);
		isRed = isBlue = isYellow = false;
		StartCoroutine ("moveSelectScene");
		
		yield return null;
	}
	
	/// <summary>
	/// Removes the monster and its effect found at index when it starts, so monsters and effects
	/// must stay the same length and order. The colour flags are cleared at the start so the next
	/// press can begin a new check while this animation is still playing; the dying monster loses
	/// its colour tag so that check cannot match it again.
	/// </summary>
	IEnumerator monsterDieEffect (int index)
	{
		PlaySound ((int)VIRUSSOUND.SUCCESS);
		isRed = isBlue = isYellow = false;
		GameObject selectMonster = monsters [index];
		selectMonster.tag = "Untagged";

		iTween.ShakePosition (selectMonster, iTween.Hash ("x", 0.05f, "y", 0.05f, "time", 0.3f));
		selectMonster.GetComponent<UISprite> ().spriteName = "m_" + currentColor + "_die";
		GameObject selectEffect = effects [index];
		selectEffect.SetActive (true);
		
		// Each wait of 0.001 s lasts at least one frame, so the effect frames play over roughly
		// one frame each.
		yield return new WaitForSeconds (0.001f);
		selectEffect.GetComponent<UISprite> ().spriteName = "effect_02";
		
		yield return new WaitForSeconds (0.001f);
		selectEffect.GetComponent<UISprite> ().spriteName = "effect_03";
		
		yield return new WaitForSeconds (0.001f);
		selectEffect.GetComponent<UISprite> ().spriteName = "effect_04";
		
		yield return new WaitForSeconds (0.001f);
		selectEffect.GetComponent<UISprite> ().spriteName = "effect_05";
		
		yield return new WaitForSeconds (0.001f);
		selectEffect.GetComponent<UISprite> ().spriteName = "effect_06";
		
		yield return new WaitForSeconds (0.001f);
		DestroyObject (selectMonster);
		DestroyObject (selectEffect);
		// Removing by reference rather than by the starting index keeps both lists aligned even if
		// another death effect removed an earlier entry while this one ran.
		monsters.Remove (selectMonster);
		effects.Remove (selectEffect);
		// The last kill of a wave starts monsterRefresh.
		if (monsters.Count == 0)
			StartCoroutine ("monsterRefresh");
		yield return null;
		
	}
	
	/// <summary>
	/// Waits for the banner from redayFinish, builds the finish button and swaps to the finish
	/// music. It then blinks the border and lamp every 0.05 s until isFinish is cleared.
	/// </summary>
	IEnumerator finishAnimation ()
	{
		yield return new WaitForSeconds (1.8f);
		MakeFinishButton ();
		PlayBGStop ();
		PlayFeverBGStop ();
		PlayFinishBGSound ((int)VIRUSSOUND.FINISHBG);
		finishObj.SetActive (true);
		
		while (isFinish) {
			
			if (finishBoader != null)
				finishBoader.spriteName = "finish_guage02";
			if (finishLamp != null)
				finishLamp.enabled = true;
			
			yield return new WaitForSeconds (0.05f);
			if (finishBoader != null)
				finishBoader.spriteName = "finish_guage01";
			if (finishLamp != null)
				finishLamp.enabled = false;
			yield return new WaitForSeconds (0.05f);
		}
		
		yield return null;
		
		
	}

	/// <summary>
	/// Invoked five seconds after a fever starts. It restores the normal music and HUD sprites and
	/// re-arms fever counting. StopCoroutine ends the animation loop, and isFever is set back to
	/// true so the next fever's loop can run.
	/// </summary>
	void FeverEnd(){
		PlayFeverBGStop ();
		PlayBGSound ((int)VIRUSSOUND.BG);
		isFever = false;
		isFeverCheck = false;
		feverCount = 0;
		StopCoroutine ("feverAnimation");
		isFever = true;
		star01.spriteName = listStar [0];
		barLeft.spriteName = listBar [3];
		barRight.spriteName = listBar [3];
		effectStar.atlas = fever01;
		effectStar.enabled = false;
	}
	
	/// <summary>
	/// Cycles six HUD frames every 0.1 s while isFever holds; the effect star uses fever01 for the
	/// first three frames and fever02 for the last three.
	/// </summary>
	IEnumerator feverAnimation ()
	{
		Invoke ("FeverEnd", 5f);
		PlayBGStop ();
		PlayFeverBGSound ((int)VIRUSSOUND.FEVER);
		effectStar.enabled = true;
		
		float delayTime = 0.1f;
		while (isFever) {
			
			star01.spriteName = listStar [1];
			barLeft.spriteName = listBar [0];
			barRight.spriteName = listBar [0];
			effectStar.spriteName = listEffectStar [0];
			effectStar.atlas = fever01;
			yield return new WaitForSeconds (delayTime);
			
			star01.spriteName = listStar [0];
			barLeft.spriteName = listBar [1];
			barRight.spriteName = listBar [1];
			effectStar.spriteName = listEffectStar [1];
			yield return new WaitForSeconds (delayTime);
			
			star01.spriteName = listStar [1];
			barLeft.spriteName = listBar [2];
			barRight.spriteName = listBar [2];
			effectStar.spriteName = listEffectStar [2];
			yield return new WaitForSeconds (delayTime);
			
			star01.spriteName = listStar [0];
			barLeft.spriteName = listBar [0];
			barRight.spriteName = listBar [0];
			effectStar.atlas = fever02;
			effectStar.spriteName = listEffectStar [3];
			yield return new WaitForSeconds (delayTime);
			
			star01.spriteName = listStar [1];
			barLeft.spriteName = listBar [1];
			barRight.spriteName = listBar [1];
			effectStar.spriteName = listEffectStar [4];
			yield return new WaitForSeconds (delayTime);
			
			star01.spriteName = listStar [0];
			barLeft.spriteName = listBar [2];
			barRight.spriteName = listBar [2];
			effectStar.spriteName = listEffectStar [5];
			yield return new WaitForSeconds (delayTime);
			
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Miss penalty: costs one second of play time, vibrates, and shakes the 2D camera for duration
	/// seconds. Afterwards it turns the broken combo into bonus points, resets the combo and fever
	/// counts, and clears the flags so presses are accepted again.
	/// </summary>
	IEnumerator Shake ()
	{
		
		StopCoroutine ("CheckCombo");
		// This can push seconds below zero; Timer's next check then sees it at or under 0.02 and
		// ends the round.
		seconds --;

		float elapsed = 0.0f;
		Singleton<UserDataManager>.Instance.Vibration ();
		Vector3 originalCamPos = camera2D.transform.position;
		
		while (elapsed < duration) {
			
			elapsed += Time.deltaTime;          
			
			float percentComplete = elapsed / duration;         
			// The damper keeps full strength for the first 75% of the shake, then falls linearly
			// to 0; at 87.5% done it is 1 - (3.5 - 3) = 0.5, halving the offset.
			float damper = 1.0f - Mathf.Clamp (4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
			
			// map value to [-1, 1]
			float x = Random.value * 2.0f - 1.0f;
			float y = Random.value * 2.0f - 1.0f;
			x *= magnitude * damper;
			y *= magnitude * damper;
			
			camera2D.transform.position = new Vector3 (x, y, originalCamPos.z);
				
			yield return null;
		}
		
		// The camera is put back at the origin, not at originalCamPos, so the 2D camera must rest
		// at (0, 0, 0).
		camera2D.transform.position = new Vector3 (0, 0, 0);
		
		Debug.Log ("shake" + comboCount + "score :" + scoreCount);
		scoreCount += GetComboToScore (comboCount);
		
		Debug.Log ("shake" + comboCount + "score :" + scoreCount);
		comboCount = 0;
		feverCount = 0;
		isRed = isYellow = isBlue = false;
		
	}
	
	/// <summary>
	/// Counts seconds down by frame time while isTimer holds. It drives the slider, its warning
	/// colours and the idle hint, and ends the round when time runs out.
	/// </summary>
	IEnumerator Timer ()
	{
        
		while (isTimer) {
			// Timeout ends the round with score and combo set to 0; setting all three colour flags
			// locks every button.
			if (seconds <= 0.02f) {
				PlayTimeStop ();
				seconds = 0;
				timeSlider.sliderValue = 0f;
				
				isTimer = false;
				isFinish = false;
				isFever = false;
				isFeverCheck = false;
				isBlue = isRed = isYellow = true;
				
				Debug.Log("Time");
				ui.UpdateMessage ("Time Out");
				
				PlaySound ((int)VIRUSSOUND.FINISH_FAIL);
				
				scoreCount = 0;
				comboCount = 0;
				StartCoroutine ("moveSelectScene");
				break;
				
			}
			
			// Between 5 and 20 seconds the bar turns yellow; below 5 it turns red, with the
			// ticking sound and a shake. At exactly 5 neither branch runs.
			if (seconds < 20 && seconds > 5f) {
				timeSlider.foregroundWidget.color = Color.yellow;
			} else if (seconds < 5f) {
				
				PlayTimeSound ((int)VIRUSSOUND.TIME);
				iTween.ShakePosition (timeObj, iTween.Hash ("x", 0.05f, "y", 0.05f, "time", 0.1f));
				timeSlider.foregroundWidget.color = new Color (255, 0, 0, 1);
			}

			// The push hint appears after more than 5 idle seconds. Any accepted press sets
			// QuiescenceTime to 0, so the next frame hides the hint and stops its pulse.
			if(QuiescenceTime > 5.0f && !isQuiescence)
			{
				Debug.Log("push");
				isQuiescence = true;
				push.enabled = true;
				StartCoroutine("PushEffect");
			}else if(QuiescenceTime < 5.0f)
			{
				Debug.Log("push off");
				isQuiescence = false;
				push.enabled = false;
				StopCoroutine("PushEffect");
				push.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			QuiescenceTime += Time.deltaTime;
			
			seconds -= Time.deltaTime;
			// Abs keeps seconds non-negative after a frame overshoots: e.g. 0.03 minus a 0.05
			// frame gives -0.02, stored as 0.02, which ends the round on the next check.
			seconds = Mathf.Abs (seconds);
			
			timeSlider.sliderValue = seconds / maxSeconds;
			
			yield return null;
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Drains the finish border by 0.3 of its fill per second, so a full border lasts about 3.3 s.
	/// Below 0.3 it starts the red flash, and at 0 it removes the button and decides the ending.
	/// </summary>
	IEnumerator FinishTime ()
	{
		
		while (isFinishTimer) {
			if (finishBoader.fillAmount == 0) {
				isFinishTimer = false;
				isRight = false;
				StopCoroutine ("FinishEffect");
				DestroyObject (finishObj);
				
				// Success needs finishCount exactly 0: it adds the combo bonus and 5 points,
				// starts the particles and the king's death, and locks input. Any other count,
				// unspent or overspent, fails and goes straight to moveSelectScene.
				if (finishCount == 0) {
					bg.color = Color.white;
					ui.UpdateMessage ("FINISH SUCCESS");
					StartCoroutine ("Particles");
					scoreCount += GetComboToScore (comboCount);
					comboCount = 0;
					scoreCount += 5;
		
					StartCoroutine ("gameFinish");
					
					PlaySound ((int)VIRUSSOUND.FINISH_SUCCESS);
					isTimer = false;
					isFinish = false;
					isFever = false;
					isFeverCheck = false;
					isBlue = isRed = isYellow = true;
					StopCoroutine ("finishAnimation");
					
					
				} else {
					bg.color = Color.red;
					PlaySound ((int)VIRUSSOUND.FINISH_FAIL);
					ui.UpdateMessage ("FINISH FAIL");
					isTimer = false;
					isFinish = false;
					isFever = false;
					isFeverCheck = false;
					
					StartCoroutine ("moveSelectScene");
				}
				
				break;
				
			} else {
				finishBoader.fillAmount -= 0.3f * Time.deltaTime;
				// isRight lets FinishEffect start only once; clearing it at the end stops the
				// flashing loop.
				if (finishBoader.fillAmount < 0.3 && !isRight) {
					isRight = true;
					StartCoroutine ("FinishEffect");
				}
			}
			yield return null;
		}
		yield return null;
	}
	
	/// <summary>
	/// Flashes the background red and white every 0.05 s while isRight holds.
	/// </summary>
	IEnumerator FinishEffect ()
	{
		
		while (isRight) {
			
			bg.color = Color.red;
			yield return new WaitForSeconds (0.05f);
			bg.color = Color.white;
			yield return new WaitForSeconds (0.05f);
		}
		
	}
	
	/// <summary>
	/// Pulses the push hint between scale 1 and 1.5, two seconds per cycle, while isQuiescence
	/// holds; Timer resets the scale when it stops this.
	/// </summary>
	IEnumerator PushEffect()
	{
		while(isQuiescence)
		{
			LeanTween.scale(push.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1f);
			yield return new WaitForSeconds(1f);
			LeanTween.scale(push.gameObject, new Vector3(1f, 1f, 1f), 1f);
			yield return new WaitForSeconds(1f);
		}
		
	}
	
	
	/// <summary>
	/// The sound helpers look up a clip by its VIRUSSOUND value in AudioDatas. Main, fever and
	/// finish music each use their own looping channel; the time warning uses a separate channel
	/// that PlayTimeStop can stop.
	/// </summary>
	void PlaySound (int index)
	{
		
		sceneAudioController.PlayOneShot (sceneAudioController.AudioDatas [index].clip);
		
	}
	
	void PlayBGSound (int index)
	{
		sceneAudioController.MainBgPlayLoop (sceneAudioController.AudioDatas [index].clip);
	}
	
	void PlayBGStop ()
	{
		sceneAudioController.MainBgStop ();
	}
	
	void PlayFeverBGSound (int index)
	{
		sceneAudioController.FeverBgPlayLoop (sceneAudioController.AudioDatas [index].clip);
	}
	
	void PlayFeverBGStop ()
	{
		sceneAudioController.FeverBgStop ();
	}
	
	void PlayFinishBGSound (int index)
	{
		sceneAudioController.FinishBgPlayLoop (sceneAudioController.AudioDatas [index].clip);
	}
	
	void PlayFinishBGStop ()
	{
		sceneAudioController.FinishBgStop ();
	}
	
	void PlayTimeSound (int index)
	{
		sceneAudioController.TimePlayOneShot (sceneAudioController.AudioDatas [index].clip);
	}
	
	void PlayTimeStop ()
	{
		sceneAudioController.TimeStop ();
	}
	
	
	/// <summary>
	/// Combo window: if no hit stops this within comboTime seconds, it converts the combo into
	/// bonus score and resets it. monsterCheck stops and restarts it on every hit, so a streak
	/// lasts while hits come less than a second apart.
	/// </summary>
	IEnumerator CheckCombo ()
	{
		float time = 0;
		isCombo = true;
		while (isCombo) {
			if (comboTime < time) {
				scoreCount += GetComboToScore (comboCount);
				comboCount = 0;
				isCombo = false;
				break;
			}
			time += Time.deltaTime;
			yield return null;
		}

        yield return null;
	}

	/// <summary>
	/// Returns the grade for the first threshold the score reaches, e.g. thresholds 50, 40, 30, 20,
	/// 10, 5 give B for 35 and F for 4.
	/// </summary>
	string GetGrade(float score){

		if (score >= gradeMinScores [0])
			return "S";
		else if (score >= gradeMinScores [1])
			return "A";
		else if (score >= gradeMinScores [2])
			return "B";
		else if (score >= gradeMinScores [3])
			return "C";
		else if (score >= gradeMinScores [4])
			return "D";
		else if (score >= gradeMinScores [5])
			return "E";
		else
			return "F";
	}
	
	/// <summary>
	/// Bonus by tens of combo: 10 to 19 gives 1, 30 to 39 gives 4 and 100 to 109 gives 25, while
	/// under 10 gives 0. Quotients above 10 have no case and give 0, except that a combo of exactly
	/// 120 gives 30.
	/// </summary>
	int GetComboToScore (int comboCount)
	{
		int rtnValue = 0;
		switch (comboCount / 10) {
			case 1 	: 		rtnValue = 1;
							break;
			case 2	: 		rtnValue = 2;
							break;
			case 3	: 		rtnValue = 4;
							break;
			case 4	: 		rtnValue = 6;
							break;
			case 5	: 		rtnValue = 8;
							break;
			case 6	: 		rtnValue = 11;
							break;
			case 7	: 		rtnValue = 14;
							break;
			case 8	: 		rtnValue = 17;
							break;
			case 9	: 		rtnValue = 21;
							break;
			case 10	: 		rtnValue = 25;
							break;
		}
		if (comboCount == 120) {
			rtnValue = 30;
		}
		return rtnValue;
	}

}
