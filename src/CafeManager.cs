/*
 * Runs a timed café serving round: each order shows a requested drink in a speech bubble and three
 * candidate drinks, and the player taps the slot that matches before a shrinking deadline. Init
 * builds the guests, menus and particles, and GameStart launches Order and the Timer coroutine.
 * Each tap or timeout goes through CheckMenu, which scores it, rotates the three guests and calls
 * Order again. After 40 regular orders, a final order swaps the colour buttons for a finish
 * button; it succeeds only if finishCount is exactly zero when its border drains. Coroutines are
 * started and stopped by string name, and the isRed, isYellow and isBlue flags, where true means
 * locked, gate every answer path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CafeManager : MonoBehaviour
{
	// 게임 시작 효과
	public UISprite finishEffect;
	public UISprite finishText;
	public UISprite boardFinish;

	// 배경 변경
	public SpriteRenderer bg;

	// 공용 UI 매니저
	public GameUiManager ui;

	// Time UI
	public GameObject timeObj;

	// 사운드 설정.
	enum CAFESOUND
	{
		/// <summary>
		/// Each member's ordinal is an index into sceneAudioController.AudioDatas, so this order
		/// must match that list; BG is ordinal 5, the value Start passes directly.
		/// </summary>
		BUTTON,
		FINISH,
		FAIL,
		SUCCESS,
		CHANGE,
		BG,
		FEVER,
		FINISHBG,
		FINISH_SUCCESS,
		FINISH_FAIL,
		FINISH_MOVE,
		TIME

	};
	/// <summary>
	/// Every sound helper at the end of the class routes through this controller, indexing
	/// AudioDatas by a CAFESOUND ordinal.
	/// </summary>
	public UISceneAudioController sceneAudioController;
	public UISprite push;
	public UnityEngine.GameObject particle;
	public UnityEngine.GameObject particlePanel;
	/// <summary>
	/// Init fills this with five inactive particle instances, and Particles indexes 0 through 4
	/// directly, so it depends on that count.
	/// </summary>
	List<GameObject> particles = new List<GameObject> ();

	// 공용 UI 프리팹.
	public GameObject nguiBgPrefab;
	private GameObject nguiBg;
	public GameObject commonUIPanel;

	// 점수판
	private UILabel scoreLabel;
	private UISprite scoreBg;
	/// <summary>
	/// Combo-weighted tally raised in CheckMenu: comboCount times itemScore per correct answer,
	/// multiplied by feverScore during fever. It is kept apart from scoreCount, which is what gets
	/// graded and saved.
	/// </summary>
	private int totalScore;
	/// <summary>
	/// Graded score: one point per correct order, plus combo bonuses from GetComboToScore and a
	/// flat 5 for an exact finish.
	/// </summary>
	private int scoreCount;

	// Fever관련
	private bool isFever = true;
	private UISprite barRight;
	private UISprite barLeft;
	private UISprite effectStar;
	private UISprite star01;
	private UISprite star02;
	private UISprite finishLight;
	/// <summary>
	/// Sprite name tables read by index in feverAnimation and FeverEnd; listBar[3] is the non-fever
	/// bar, and the first three entries are the animated fever frames.
	/// </summary>
	List<string> listStar = new List<string> ();
	List<string> listBar = new List<string> ();
	List<string> listEffectStar = new List<string> ();

	// 피버 이펙트.
	UIAtlas feverAtlas01;
	UIAtlas feverAtlas02;

	// 버튼 기능 설정.
	private bool isRed = true;
	/// <summary>
	/// Together with isRed and isBlue, this is a lock flag: true means the matching colour button
	/// ignores taps. Order clears all three when a regular order appears, and the click handlers
	/// and OrderTimer set all three before judging, so a second tap during that check is ignored.
	/// </summary>
	private bool isYellow = true;
	private bool isBlue = true;
	public GameObject finishButtonPrefab;
	private GameObject finishObj;
	/// <summary>
	/// Keeps the finish-button blink loop in finishAnimation running; it is cleared on time-out, on
	/// the final answer and on an exact finish.
	/// </summary>
	private bool isFinish = true;
	private UISprite finishBoader;
	private UISprite finishLamp;

	// 타이머 기능 설정.
	public GameObject buttonPrefab;
	/// <summary>
	/// Remaining round time. Timer counts it down every frame, and Shake cuts one whole second per
	/// wrong or missed order; going below zero ends the round.
	/// </summary>
	public float seconds = 30;
	public float finishSeconds = 3;
	/// <summary>
	/// Divisor for the slider and base for the saved clear time; with the defaults, 12.5 seconds
	/// left gives a slider value of 12.5 / 30 ≈ 0.42.
	/// </summary>
	public float maxSeconds = 30;
	public float finishMaxSeceonds = 3;
	/// <summary>
	/// True from GameStart until time runs out or the final order resolves; the colour button
	/// handlers accept taps only while it is set.
	/// </summary>
	private bool isTimer = false;
	public UISlider timeSlider;
	/// <summary>
	/// Number of Order calls so far, incremented at the start of each call. CheckMenu reads it
	/// after the increment, so the first order sees 1 and the final order sees 41.
	/// </summary>
	private int currentCount = 0;
	private bool isFinishTimer = true;
	
	// 오더 시간.
	private float orderDelayMinTime = 0.62f;
	/// <summary>
	/// Seconds an order waits before OrderTimer treats it as missed. Each CheckMenu subtracts
	/// orderDelayInterval, and OrderTimer clamps the result to orderDelayMinTime. Starting from
	/// 2.2, the delay reaches the floor after 32 answers: 2.2 − 32 × 0.05 = 0.6, which is clamped
	/// to 0.62.
	/// </summary>
	private float orderDelayTime = 2.2f;
	private float orderDelayInterval = 0.05f;
	/// <summary>
	/// Number of regular orders: Order calls whose pre-increment count is 0 to 39 build normal
	/// menus, and the next call builds the final order.
	/// </summary>
	private int maxCount = 40;
	
	// 콤보 기능 설정.
	private bool isCombo = false;
	/// <summary>
	/// Run of consecutive quick correct answers. It is banked into scoreCount through
	/// GetComboToScore, then reset when CheckCombo expires, when Shake runs, or when the finish
	/// sequence starts.
	/// </summary>
	private int comboCount = 0;
	/// <summary>
	/// Correct answers since the last miss or the last fever end, counted only outside fever;
	/// reaching 15 starts feverAnimation.
	/// </summary>
	private int feverCount = 0;
	/// <summary>
	/// Window in seconds, measured from when an order appears, in which a correct answer keeps the
	/// combo alive.
	/// </summary>
	private float comboTime = 1f;
	
	// 피버 점수표 설정.
	private bool isFeverCheck = false;
	/// <summary>
	/// A correct answer that brings the combo to 3 adds 3 × 100 = 300 to totalScore, or 300 ×
	/// feverScore = 600 during fever.
	/// </summary>
	public int itemScore = 100;
	public int feverScore = 2;
	/// <summary>
	/// Minimum scores per grade, indexed by the Define.COFFEEGRADE values S through E; the array
	/// must be long enough for every index GetGrade reads.
	/// </summary>
	public float[] gradeMinScores;


	// 마지막 개수.
	public UILabel finishCountLabel;
	/// <summary>
	/// Taps required on the finish button; each tap decrements it, and only exactly zero at the
	/// moment the border drains counts as success.
	/// </summary>
	public int finishCount;

	// GamePanel - Guest, Menu, Menu Balloon 오브젝트
	public GameObject gamePanel;
	public UISprite orderResult;
	public UISprite orderResultBg;

	// Rest Guest 아틀라스
	private UIAtlas guestAtlas01;
	private UIAtlas guestAtlas02;


	// Guest 오브젝트
	public GameObject guestPrefab;
	/// <summary>
	/// Three guest sprites that rotate through front (white, depth 10), middle (grey, 9) and back
	/// (black, 8); which object is in front follows currentCount % 3.
	/// </summary>
	private UISprite guest01; 
	private UISprite guest02;
	private UISprite guest03;

	// Guest가 주문한 메뉴
	private int guest01Type;
	/// <summary>
	/// Type of each guest object, written by MakeGuest for the slot number passed to it and used to
	/// pick that guest's o and x sprites.
	/// </summary>
	private int guest02Type;
	private int guest03Type;
	/// <summary>
	/// Type chosen by the latest MakeGuest call.
	/// </summary>
	private int frontGuestIndex = 0;
	private int currentGuestIndex = 0;


	// Guest 기본 이미지, Guest o 이미지, Guest x 이미지 리스트
	List<string> guestNormalSpriteNameList = new List<string> ();
	/// <summary>
	/// Parallel to guestNormalSpriteNameList: entry i of each list is the same guest type, so one
	/// type index selects the normal, o and x poses.
	/// </summary>
	List<string> guestOSpriteNameList = new List<string> ();
	List<string> guestXSpriteNameList = new List<string> ();

	// Guest사이즈 리스트
	List<Vector3> guestSizeList = new List<Vector3> ();


	// 현재 주문내역 보여지는 내용
	public UISprite speechBubble;
	public UISprite speechBubbleMenu;

	// Menu들
	public GameObject menuPrefab;
	private UISprite menu01;
	private UISprite menu02;
	private UISprite menu03;
	

	// Menu 이미지 리스트
	List<string> menuSpriteNameList = new List<string> ();

	// Menu 사이즈 리스트
	List<Vector3> menuSizeList = new List<Vector3> ();



	// 주문 내용 변수들
	private int orderMenuType = -1;
	/// <summary>
	/// Drink index shown in each answer slot; it is -1 before the first order and while Order
	/// rebuilds the slots. orderMenuType holds the requested index: 0–5 for regular orders and 6
	/// for the final one.
	/// </summary>
	private int menu01Type = -1;
	private int menu02Type = -1;
	private int menu03Type = -1;

	//위치가 좌측일때
	private bool isRight = false;

	//미조작 시간
	private float QuiescenceTime;

	/// <summary>
	/// Set once the player has been idle for over 5 seconds; it shows the push prompt and keeps
	/// PushEffect looping. The tap handlers reset QuiescenceTime to 0.
	/// </summary>
	private bool isQuiescence = false;

	// 흔들기 설정
	private static float duration = 0.2f;
	/// <summary>
	/// Shake parameters: the length in seconds and the peak scale, so each axis moves at most ±0.05
	/// units.
	/// </summary>
	private static float magnitude = 0.1f;



	/// <summary>
	/// Replaces any inspector-assigned ui with the GameUiManager on this same GameObject before
	/// Start runs.
	/// </summary>
	private void Awake ()
	{
		ui = GetComponent<GameUiManager> ();
	}

	// Use this for initialization
	void Start ()
	{
		// Start plays the BG ordinal before Init, and Init's last step launches GameStart.
		Screen.SetResolution (720, 1280, true);

		PlayBGSound (5);
		Init ();
	}

	/// <summary>
	/// Waits 0.5 s before the start message and 1 s after it. Order then runs 1 s later, while
	/// Timer starts counting at once, so the clock runs for about a second before the first order
	/// appears.
	/// </summary>
	private IEnumerator GameStart ()
	{
		yield return new WaitForSeconds (0.5f);
		ui.UpdateGameStart ("GAME START");
		yield return new WaitForSeconds (1f);

		Invoke ("Order", 1f);
		isTimer = true;
		StartCoroutine ("Timer");
	}

	/// <summary>
	/// Loops until moveSelectScene stops it by name. Each pass fires the five particle systems in
	/// turn at random spots inside fixed left and right regions, holding each for 0.1 s (the second
	/// one for 0.2 s), so a pass lasts about 0.6 s.
	/// </summary>
	private IEnumerator Particles ()
	{
		while (true) {
			particles [0].transform.localPosition = new Vector3 (UnityEngine.Random.Range (-100f, -200f), UnityEngine.Random.Range (50f, 150f), 0);
			
			particles [0].SetActive (true);
			particles [0].GetComponent<ParticleSystem> ().Play ();
			
			yield return new WaitForSeconds (0.1f);
			particles [0].GetComponent<ParticleSystem> ().Stop ();
			
			
			particles [1].transform.localPosition = new Vector3 (UnityEngine.Random.Range (-100f, -200f), UnityEngine.Random.Range (380f, 480f), 0);
			particles [1].SetActive (true);
			particles [1].GetComponent<ParticleSystem> ().Play ();
			
			yield return new WaitForSeconds (0.2f);
			particles [1].GetComponent<ParticleSystem> ().Stop ();
			
			particles [2].transform.localPosition = new Vector3 (UnityEngine.Random.Range (100f, 200f), UnityEngine.Random.Range (370f, 480f), 0);
			particles [2].SetActive (true);
			particles [2].GetComponent<ParticleSystem> ().Play ();
			
			yield return new WaitForSeconds (0.1f);
			particles [2].GetComponent<ParticleSystem> ().Stop ();
			
			particles [3].transform.localPosition = new Vector3 (UnityEngine.Random.Range (150f, 280f), UnityEngine.Random.Range (50f, 150f), 0);
			particles [3].SetActive (true);
			particles [3].GetComponent<ParticleSystem> ().Play ();
			
			yield return new WaitForSeconds (0.1f);
			particles [3].GetComponent<ParticleSystem> ().Stop ();
			
			particles [4].transform.localPosition = new Vector3 (UnityEngine.Random.Range (50f, 150f), UnityEngine.Random.Range (370f, 480f), 0);
			particles [4].SetActive (true);
			particles [4].GetComponent<ParticleSystem> ().Play ();
			
			yield return new WaitForSeconds (0.1f);
			particles [4].GetComponent<ParticleSystem> ().Stop ();
		}
		
	}

	/// <summary>
	/// On Android, the back key leaves the round at once for the scene of the current game mode;
	/// nothing is written to UserDataManager on this path.
	/// </summary>
	void Update ()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				//ModeName
				int modType =  UserDataManager.Instance.GetGameMode();
				
				if(modType == Constants.GAME_STORY_MODE){
					Application.LoadLevel("StroyMode");
				} else {
					Application.LoadLevel("FreeMode");
				}
			}
		}
	}

	/// <summary>
	/// The order of these steps matters: InitFever searches the children of the nguiBg object that
	/// InitBg creates, and the MakeGuest calls in InitGuest need the name lists and atlas from
	/// InitGuestData.
	/// </summary>
	private void Init ()
	{
		InitBg ();

		// Feber 셋팅
		InitFever ();

		// Guest 데이터 셋팅
		InitGuestData ();

		// Guest 생성
		InitGuest ();

		// Menu 데이터 셋팅
		InitMenuData ();

		// Menu 생성
		InitMenu ();

		// Creates five instances to match the indices Particles uses; each starts inactive under
		// particlePanel at the world origin until Particles places it.
		for (int i = 0; i < 5; i++) {
			GameObject particleObj = NGUITools.AddChild(particlePanel,particle);
			particleObj.transform.parent = particlePanel.transform;
			particleObj.transform.localScale = new Vector3(1f,1f,1f);
			particleObj.transform.position  = new Vector3(0f, 0f, 0f);
			particleObj.SetActive(false);
			Debug.Log( particleObj.name);
			particles.Add(particleObj);
		}

		StartCoroutine ("GameStart");
	}

	private void InitBg ()
	{
		// 공용 UI 초기화
		nguiBg = NGUITools.AddChild (commonUIPanel, nguiBgPrefab);
		// Hides the shared background's text label and primes the finish-count label as "x N" from
		// the inspector value.
		UILabel label = nguiBg.GetComponentInChildren<UILabel> ();
		label.enabled = false;

		finishCountLabel.text = "x " + finishCount;

	}

	private void InitFever ()
	{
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
		// Child sprites are matched by exact GameObject name, so the prefab must contain each of
		// these names; scoreBg is used immediately after the loop.
		UISprite[] uis = nguiBg.GetComponentsInChildren<UISprite> ();
		foreach (UISprite ui in uis) {
			if (ui.name == "Fever_Left") {
				barLeft = ui;
			} else if (ui.name == "Fever_Right") {
				barRight = ui;
			} else if (ui.name == "fever_effect_Star") {
				effectStar = ui;
			} else if (ui.name == "Fever_Star01") {
				star01 = ui;
			} else if (ui.name == "Fever_Star02") {
				star02 = ui;
			} else if (ui.name == "Score_BG") {
				scoreBg = ui;
			}
		}

		scoreBg.enabled = false;

		// Loads both fever atlases from Resources; feverAnimation switches effectStar between them
		// within each cycle.
		feverAtlas01 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_00",typeof(UIAtlas)) as UIAtlas;
		feverAtlas02 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_01",typeof(UIAtlas)) as UIAtlas;
	}

	private void MakeFinishButton ()
	{


		finishCountLabel.enabled = true;

		// 공용 UI 초기화
		finishObj = NGUITools.AddChild (commonUIPanel, finishButtonPrefab); 
		finishObj.SetActive (true);
		finishObj.transform.localPosition = new Vector3 (0, -400, 100);
		finishObj.transform.localScale = new Vector3 (0.8f, 0.8f, 1);

		// Child sprites are again found by name. The one named Button is wired through
		// UIButtonMessage to call FinishButtonClick on this object, and the border, lamp and light
		// are kept for the blink, drain and toggle effects.
		UISprite[] uis = finishObj.GetComponentsInChildren<UISprite> ();

		foreach (UISprite ui in uis) {
			if (ui.name == "Button") {
				UIButtonMessage uiMessage =  ui.GetComponent<UIButtonMessage>(); 
				uiMessage.target = gameObject;
				uiMessage.functionName = "FinishButtonClick";
				
			} else if (ui.name == "Border") {
				finishBoader = ui;
			} else if (ui.name == "FinishLamp") {
				finishLamp = ui;
			} else if (ui.name == "FeverLight") {
				finishLight = ui;
			}
		}

		// FinishTime starts draining the border as soon as the button exists.
		StartCoroutine ("FinishTime");
	}

	/// <summary>
	/// Acts only while the red slot is unlocked and the clock is running. Locking all three flags
	/// first stops a second tap from answering the same order, and stopping OrderTimer keeps its
	/// timeout from also calling CheckMenu.
	/// </summary>
	private void RedButtonClick ()
	{
		Debug.Log ("red : " + isRed);
		if (!isRed && isTimer) {
			QuiescenceTime = 0;
			isRed = isYellow = isBlue = true;
			PlaySound ((int)CAFESOUND.BUTTON);
			StopCoroutine ("OrderTimer");
			StartCoroutine ("CheckMenu", menu01Type);
		}
	}

	/// <summary>
	/// Same steps as RedButtonClick, for the middle slot.
	/// </summary>
	private void YellowButtonClick ()
	{
		Debug.Log ("Yellow : " + isYellow);
		if (!isYellow && isTimer) {
			QuiescenceTime = 0;
			isRed = isYellow = isBlue = true;
			PlaySound ((int)CAFESOUND.BUTTON);
			StopCoroutine ("OrderTimer");
			
			StartCoroutine ("CheckMenu", menu02Type);
		}
	}

	/// <summary>
	/// Same steps as RedButtonClick, for the right slot.
	/// </summary>
	private void BlueButtonClick ()
	{
		Debug.Log ("Blue : " + isBlue);
		if (!isBlue && isTimer) {
			QuiescenceTime = 0;
			isRed = isYellow = isBlue = true;
			PlaySound ((int)CAFESOUND.BUTTON);
			StopCoroutine ("OrderTimer");
			StartCoroutine ("CheckMenu", menu03Type);
		}
	}

	/// <summary>
	/// Has no lock or timer check. Each tap lowers finishCount; going below zero only shows FAIL,
	/// while taps that leave it at zero or more shake the middle menu and toggle the light. Success
	/// is judged later in FinishTime.
	/// </summary>
	private void FinishButtonClick ()
	{
		QuiescenceTime = 0;
		
		finishCount--;
		if (finishCount < 0) {
			finishCountLabel.text = "FAIL";
		} else {
			finishCountLabel.text = "x " + finishCount;
			iTween.ShakePosition (menu02.gameObject, iTween.Hash ("x", 0.05f, "y", 0.05f, "time", 0.1f));
			PlaySound ((int)CAFESOUND.FINISH);
			if (finishLight != null) {
				finishLight.enabled = !finishLight.enabled;
			}
		}
	
	}

	/// <summary>
	/// Banks the remaining combo, then writes score, elapsed time and grade before waiting 5 s,
	/// stopping Particles and loading ResultScene. Elapsed time is maxSeconds − seconds, for
	/// example 30 − 12.5 = 17.5, which includes every one-second penalty from Shake.
	/// </summary>
	private IEnumerator moveSelectScene ()
	{
		QuiescenceTime = 0;

		//시간 보너스
		scoreCount += GetComboToScore (comboCount);

		Debug.Log ("grade : " + GetGrade (scoreCount) + ", " + scoreCount + ", " + isRed);

		//점수
		UserDataManager.Instance.gameScore = scoreCount;

		//클리어타임
		UserDataManager.Instance.gameTime = maxSeconds - seconds;

		//평가
		UserDataManager.Instance.gameGrade = GetGrade (scoreCount);

		yield return new WaitForSeconds (5f);
		StopCoroutine("Particles");

		Application.LoadLevel ("ResultScene");
	}

	/// <summary>
	/// Waits 1.8 s, past the finish text sweep in redayFinish, whose last moves start after 1.2 s
	/// and last 0.5 s. It then switches to the finish music, builds the finish button, and blinks
	/// the border and lamp every 0.05 s until isFinish is cleared or the coroutine is stopped.
	/// </summary>
	private IEnumerator finishAnimation ()
	{
		yield return new WaitForSeconds (1.8f);

		PlayBGStop ();
		PlayFeverBGStop ();

		PlayFinishBGSound ((int)CAFESOUND.FINISHBG);
		
		MakeFinishButton ();
		finishObj.SetActive (true);
	
		while (isFinish) {
			if (finishBoader != null) {
				finishBoader.spriteName = "finish_guage02";
			}
			if (finishLamp != null) {
				finishLamp.enabled = true;
			}
			yield return new WaitForSeconds (0.05f);
			if (finishBoader != null) {
				finishBoader.spriteName = "finish_guage01";
			}	
			if (finishLamp != null) {
				finishLamp.enabled = false; 
			}
			yield return new WaitForSeconds (0.05f);
		}
		yield return null;
	}

	// 피버 엔드
	private void FeverEnd ()
	{
		// Runs from the 5 s Invoke in feverAnimation or directly from redayFinish. StopCoroutine
		// ends the running loop, and isFever is left true so a later feverAnimation can loop
		// again; the sprites and atlas go back to the non-fever frame.
		PlayFeverBGStop ();
		PlayBGSound ((int)CAFESOUND.BG);
		isFever = false;
		isFeverCheck = false;
		feverCount = 0;
		StopCoroutine ("feverAnimation");

		isFever = true;
		star01.spriteName = listStar [0];
		barLeft.spriteName = listBar [3];
		barRight.spriteName = listBar [3];
		effectStar.atlas = feverAtlas01; 
		effectStar.enabled = false; 

	}


	/// <summary>
	/// Starts fever for 5 s by scheduling FeverEnd, then cycles six frames at 0.1 s each. Frames
	/// 1–3 draw effectStar from feverAtlas01 and frames 4–6 from feverAtlas02, with the atlas reset
	/// at the top of each pass.
	/// </summary>
	private IEnumerator feverAnimation ()
	{
		Invoke ("FeverEnd", 5f);
		PlayBGStop ();
		PlayFeverBGSound ((int)CAFESOUND.FEVER);
		effectStar.enabled = true; 

		float delayTime = 0.1f;
		while (isFever) {


			star01.spriteName = listStar [1];
			barLeft.spriteName = listBar [0];
			barRight.spriteName = listBar [0];
			effectStar.spriteName = listEffectStar [0];
			effectStar.atlas = feverAtlas01; 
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
			effectStar.atlas = feverAtlas02; 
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
	/// Penalty for a wrong or missed order: it cancels the combo timer, takes one second off the
	/// clock, vibrates, and jitters commonUIPanel for the shake length. Afterwards the combo is
	/// banked and reset, feverCount restarts, and the three colour flags are cleared.
	/// </summary>
	private IEnumerator Shake ()
	{
		StopCoroutine ("CheckCombo");

		
		seconds--;
		
		// camera shaking settings
		float elapsed = 0.0f;
		
		PlaySound ((int)CAFESOUND.FAIL);
		Singleton<UserDataManager>.Instance.Vibration ();
		
		Vector3 originalCamPos = commonUIPanel.transform.position;
		
		while (elapsed < duration) {
			elapsed += Time.deltaTime;          
			
			float percentComplete = elapsed / duration;         
			// Damper stays at 1 for the first 75% of the shake, then falls linearly to 0: at 87.5%
			// done, 4 × 0.875 − 3 = 0.5, so the offset is halved.
			float damper = 1.0f - Mathf.Clamp (4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
			
			// map value to [-0.5, 0.5]
			float x = UnityEngine.Random.value * 1.0f - 0.5f;
			float y = UnityEngine.Random.value * 1.0f - 0.5f;
			x *= magnitude * damper;
			y *= magnitude * damper;
			
			commonUIPanel.transform.position = new Vector3 (x, y, originalCamPos.z);
			
			yield return null;
		}

		commonUIPanel.transform.position = new Vector3 (0, 0, 0);

		// The combo is banked before the reset so points earned before the miss still count; for
		// example, combo 9 gives 9 / 4 = 2, which is worth 2 points.
		scoreCount += GetComboToScore (comboCount);
		Debug.Log ("scoreCount : " + scoreCount);
		comboCount = 0;
		feverCount = 0;
		
		isRed = isYellow = isBlue = false;
	}

	/// <summary>
	/// Per-frame clock for the regular phase. redayFinish stops it by name before the finish
	/// sequence, so the code after the loop runs only when time runs out or isTimer is cleared
	/// while this coroutine is active.
	/// </summary>
	private IEnumerator Timer ()
	{
		while (isTimer) {
			if (seconds < 0) {
				PlayTimeStop();
				timeSlider.sliderValue = 0;
				isTimer = false;
				break;
			}

			// Slider colour: yellow between 5 and 20 seconds; below 5, red, with a ticking sound
			// and a shake of timeObj every frame.
			if (seconds < 20f && seconds > 5f) {
				timeSlider.foregroundWidget.color = Color.yellow;

			}
			if (seconds < 5f) {
				PlayTimeSound((int)CAFESOUND.TIME);
				iTween.ShakePosition (timeObj, iTween.Hash ("x", 0.05f, "y", 0.05f, "time", 0.1f));
				timeSlider.foregroundWidget.color = new Color (255, 0, 0, 1);
			}

			// Idle prompt: more than 5 s without a tap shows push and starts PushEffect once;
			// dropping back under 5 hides it and resets its scale. At exactly 5, neither branch
			// runs.
			if(QuiescenceTime>5 && !isQuiescence){
				isQuiescence  = true;
				push.enabled = true;
				StartCoroutine ("PushEffect");

			}else if(QuiescenceTime <5){
				isQuiescence = false;
				push.enabled = false;
				StopCoroutine("PushEffect");
				push.transform.localScale  = new Vector3(1,1,1);
			}

			seconds -= Time.deltaTime;
			QuiescenceTime +=  Time.deltaTime;
			timeSlider.sliderValue = seconds / maxSeconds;
			yield return null;
		}

		// 타이머가 끝나면 서빙 종료
		isRed = isYellow = isBlue = true;
		isFinish = false;
		isFever = false;
		// Time-out path: GameEnd stops the order and finish coroutines, and scoreCount and
		// comboCount are zeroed before moveSelectScene, so a timed-out round is saved with score 0
		// and graded from 0.
		ui.UpdateMessage ("Time Out");
		GameEnd ();

		scoreCount = 0;
		comboCount = 0;
		StartCoroutine ("moveSelectScene");
		yield return null;
	}

	//----------------------------------------- guest ------------------------------------------

	private void InitGuestData ()
	{
		// Six guest types; index i in the three name lists and in guestSizeList describes the same
		// guest.
		guestNormalSpriteNameList.Add ("guest1_normal");
		guestOSpriteNameList.Add ("guest1_o");
		guestXSpriteNameList.Add ("guest1_x");

		guestNormalSpriteNameList.Add ("guest2_normal");
		guestOSpriteNameList.Add ("guest2_o");
		guestXSpriteNameList.Add ("guest2_x");

		guestNormalSpriteNameList.Add ("guest3_normal");
		guestOSpriteNameList.Add ("guest3_o");
		guestXSpriteNameList.Add ("guest3_x");

		guestNormalSpriteNameList.Add ("guest4_normal");
		guestOSpriteNameList.Add ("guest4_o");
		guestXSpriteNameList.Add ("guest4_x");

		guestNormalSpriteNameList.Add ("guest5_normal");
		guestOSpriteNameList.Add ("guest5_o");
		guestXSpriteNameList.Add ("guest5_x");

		guestNormalSpriteNameList.Add ("guest6_normal");
		guestOSpriteNameList.Add ("guest6_o");
		guestXSpriteNameList.Add ("guest6_x");

		// guestSize 설정. Vector3 ( 가로, 세로, 0 )
		// guest1
		Vector3 guestSize1 = new Vector3 (358, 542, 0);
		guestSizeList.Add (guestSize1);
		
		// guest2
		Vector3 guestSize2 = new Vector3 (500, 473, 0);
		guestSizeList.Add (guestSize2);
		
		// guest3
		Vector3 guestSize3 = new Vector3 (358, 682, 0);
		guestSizeList.Add (guestSize3);

		// guest4
		Vector3 guestSize4 = new Vector3 (370, 600, 0);
		guestSizeList.Add (guestSize4);
		// guest5
		Vector3 guestSize5 = new Vector3 (329, 633, 0);
		guestSizeList.Add (guestSize5);
		// guest6
		Vector3 guestSize6 = new Vector3 (616, 635, 0);
		guestSizeList.Add (guestSize6);
		

		// Only guestAtlas01 is loaded, and MakeGuest assigns it to every guest.
		guestAtlas01 = Resources.Load("Images/2D_Images/Cafe/CafeGuestParts1Atlas",typeof(UIAtlas)) as UIAtlas;
	}

	/// <summary>
	/// All three guests share one position and differ only in depth and tint, so the front guest is
	/// drawn over the others; MakeGuest's slot numbers 1–3 fill guest01Type to guest03Type.
	/// </summary>
	private void InitGuest ()
	{
		guest01 = NGUITools.AddChild (gamePanel, guestPrefab).GetComponent<UISprite> ();
		guest02 = NGUITools.AddChild (gamePanel, guestPrefab).GetComponent<UISprite> ();
		guest03 = NGUITools.AddChild (gamePanel, guestPrefab).GetComponent<UISprite> ();
		
		
		guest01.gameObject.transform.localPosition = new Vector3 (0, 100, 0);
		guest02.gameObject.transform.localPosition = new Vector3 (0, 100, 0);
		guest03.gameObject.transform.localPosition = new Vector3 (0, 100, 0);
		
		
		MakeGuest (guest01, 1);
		MakeGuest (guest02, 2);
		MakeGuest (guest03, 3);

		guest01.depth = 10;
		guest02.depth = 9;
		guest03.depth = 8;
	}

	//--------------------------------------------- 메뉴 ---------------------------------------- 

	private void InitMenuData ()
	{
		// Indices 0–5 are the six drinks an order can request, 6 is the final-order item and 7 is
		// the final speech-bubble image; Order passes these indices to MakeMenu.
		menuSpriteNameList.Add ("menu1");
		menuSpriteNameList.Add ("menu2");
		menuSpriteNameList.Add ("menu3");
		menuSpriteNameList.Add ("menu4");
		menuSpriteNameList.Add ("menu5");
		menuSpriteNameList.Add ("menu6");
		menuSpriteNameList.Add ("menu_final");
		menuSpriteNameList.Add ("bubble_menu_final");
		// menuSize 설정. Vector3(가로, 세로, 0);
		// 아메리카노 
		Vector3 menuSize1 = new Vector3 (175, 127, 0);
		menuSizeList.Add (menuSize1);
		
		// 에스프레소
		Vector3 menuSize2 = new Vector3 (134, 159, 0);
		menuSizeList.Add (menuSize2);
		
		// 카푸치노 
		Vector3 menuSize3 = new Vector3 (173, 109, 0);
		menuSizeList.Add (menuSize3);

		// 카라멜마끼아또 
		Vector3 menuSize4 = new Vector3 (95, 173, 0);
		menuSizeList.Add (menuSize4);

		// 카페라떼
		Vector3 menuSize5 = new Vector3 (179, 124, 0);
		menuSizeList.Add (menuSize5);

		// 카페모카
		Vector3 menuSize6 = new Vector3 (140, 158, 0);
		menuSizeList.Add (menuSize6);

		// 선물
		Vector3 menuSize7 = new Vector3 (593, 272, 0);
		menuSizeList.Add (menuSize7);
		// menuBubble
		Vector3 speechBubbleSize = new Vector3 (411, 188, 0);
		menuSizeList.Add (speechBubbleSize);

	
	}

	/// <summary>
	/// Three answer slots at y = −320 (left, middle, right), hidden until the first order; menu01
	/// to menu03 are judged by the red, yellow and blue handlers.
	/// </summary>
	private void InitMenu ()
	{
		menu01 = NGUITools.AddChild (gamePanel, menuPrefab).GetComponent<UISprite> ();
		menu02 = NGUITools.AddChild (gamePanel, menuPrefab).GetComponent<UISprite> ();
		menu03 = NGUITools.AddChild (gamePanel, menuPrefab).GetComponent<UISprite> ();
		menu01.enabled = false;
		menu02.enabled = false;
		menu03.enabled = false;

		menu01.gameObject.transform.localPosition = new Vector3 (-205, -320, 0);
		menu02.gameObject.transform.localPosition = new Vector3 (0, -320, 0);
		menu03.gameObject.transform.localPosition = new Vector3 (205, -320, 0);
	}


	//---------------------------------------------- Guest, Menu, 주문내역 생성 ---------------------------------

	// Guest 만들기
	private void MakeGuest (UISprite guest, int guestPos)
	{
		// 앞에 나온 Guest의 타입이 다른 값이 나오도록 설정.
		int guestType = UnityEngine.Random.Range (0, 6);
		// Rerolls while the new type equals the last one generated; the frontGuestIndex != 0 test
		// lets a type-0 repeat through.
		while (frontGuestIndex != 0 && frontGuestIndex == guestType) {
			guestType = UnityEngine.Random.Range (0, 6);
		}
		// Guest의 타입.
		frontGuestIndex = guestType;

		guest.atlas = guestAtlas01;
		guest.spriteName = guestNormalSpriteNameList [guestType];
	
		// 1번 guest가 주문한 메뉴
		if (guestPos == 1) {
			// Tint follows the slot's starting rank; NextOrderSetting overrides it to black for a
			// guest refilled at the back.
			guest.color = Color.white;
			guest01Type = guestType;

		} else if (guestPos == 2) {
			guest.color = Color.grey;
			guest02Type = guestType;


		} else if (guestPos == 3) {
			guest.color = Color.black;
			guest03Type = guestType;
		}
	}

	// Menu 만들기
	private void MakeMenu (UISprite menu, int menuType)
	{
		// MakePixelPerfect resizes the sprite to its new image, so each slot takes the native size
		// of the drink it shows.
		menu.spriteName = menuSpriteNameList [menuType];
		menu.MakePixelPerfect();
		menu.enabled = true;
	}


	// Order ID 설정 로직
	private void Order ()
	{
		// cnt is the count before the increment: calls with cnt 0–39 build regular orders, and the
		// call with cnt 40 builds the final order.
		int cnt = currentCount++;

		menu01Type = menu02Type = menu03Type = -1;
		bool chk1 = false;
		bool chk2 = false;
		bool chk3 = false;

		// 카운터 횟수가 체크 카운트보다 작을때 
		if (cnt < maxCount) {
			orderMenuType = UnityEngine.Random.Range (0, 6);


			// The requested drink goes into one random slot, and the other two are filled below.
			int index = UnityEngine.Random.Range (0, 3);
			switch (index) {
			case 0:
				menu01Type = orderMenuType;
				chk1 = true;
				break;
			case 1:
				menu02Type = orderMenuType;
				chk2 = true;
				break;
			case 2:
				menu03Type = orderMenuType;
				chk3 = true;
				break;
			default:
				menu01Type = orderMenuType;
				chk1 = true;
				break;
			}



			// Each remaining slot is rerolled until it differs from the other two, so the three
			// slots show distinct drinks and exactly one matches the order. Unfilled slots still
			// hold -1 from the reset, which never equals a drink index.
			while (!chk1) {
				menu01Type = UnityEngine.Random.Range (0, 6);
				if (menu01Type != menu02Type && menu01Type != menu03Type) {
					chk1 = true;
				}

			}

			while (!chk2) {
				menu02Type = UnityEngine.Random.Range (0, 6);
				if (menu01Type != menu02Type && menu02Type != menu03Type) {
					chk2 = true;
				}
			}

			while (!chk3) {
				menu03Type = UnityEngine.Random.Range (0, 6);
				if (menu01Type != menu03Type && menu02Type != menu03Type) {
					chk3 = true;
				}
			}

			MakeMenu (speechBubbleMenu, orderMenuType);
			speechBubble.enabled = true;
			MakeMenu (menu01, menu01Type);
			MakeMenu (menu02, menu02Type);
			MakeMenu (menu03, menu03Type);

			// Unlocking the buttons and starting CheckCombo and OrderTimer together makes the
			// combo window and the answer deadline both start when the order appears.
			isRed = isYellow = isBlue = false;
			StartCoroutine ("CheckCombo");
			StartCoroutine ("OrderTimer");
		} else {
			// Final order: the colour buttons stay locked, and the middle slot and the bubble show
			// the final images, indices 6 and 7.
			isRed = isYellow = isBlue = true;
			menu02Type = 6;
			orderMenuType = 6;
			MakeMenu (menu02, 6);
			MakeMenu (speechBubbleMenu, 7);
			speechBubble.enabled = true;
			StartCoroutine ("redayFinish");	
		}
	}

	// 피니쉬 버튼 보여주기전 준비.
	private IEnumerator redayFinish ()
	{
		// Ends the regular phase: music, fever and combo are settled first, Timer is stopped so
		// its time-out path cannot run during the finish sequence, and the slider is hidden.
		PlayTimeStop ();
		CancelInvoke ("FeverEnd");
		FeverEnd ();
		scoreCount += GetComboToScore (comboCount);
		comboCount = 0;
		StopCoroutine ("Timer");
		timeSlider.gameObject.SetActive (false);

		yield return new WaitForSeconds (1.0f);

		float itemPosOffY = 250f;
		Vector3 endPos;
		endPos = new Vector3 (buttonPrefab.transform.localPosition.x, buttonPrefab.transform.localPosition.y - itemPosOffY, 0f);
		float time = 0f;
		// Slides buttonPrefab down 250 units. time grows by deltaTime every frame and Lerp clamps
		// it, so once it reaches 1, about one second later, Lerp returns endPos exactly and the
		// loop ends.
		while (endPos != buttonPrefab.transform.localPosition) {
			time += Time.deltaTime * 1f;
			buttonPrefab.transform.localPosition = Vector3.Lerp (buttonPrefab.transform.localPosition, endPos, time);
			yield return new WaitForEndOfFrame ();
		}

		boardFinish.enabled = true;
		// The finish effect and text sweep to x = 0 in world space, then, 1.2 s later, off to x =
		// −7.
		LeanTween.move (finishEffect.gameObject, new Vector3 (0f, 0.6f, 0f), 0.5f).setEase (LeanTweenType.easeInBack);
		PlaySound((int)CAFESOUND.FINISH_MOVE);
		LeanTween.move (finishText.gameObject, new Vector3 (0f, 0.6f, 0f), 0.5f).setEase (LeanTweenType.easeInBack).setDelay (0.2f);


		LeanTween.move (finishEffect.gameObject, new Vector3 (-7.0f, 0.6f, 0f), 0.5f).setEase (LeanTweenType.easeInBack).setDelay (1.2f);
		LeanTween.move (finishText.gameObject, new Vector3 (-7.0f, 0.6f, 0f), 0.5f).setEase (LeanTweenType.easeInBack).setDelay (1.2f);

		// The colour buttons stay locked for the final order; only the finish button answers it.
		isRed = isYellow = isBlue = true;
		StartCoroutine ("finishAnimation");
	}

	/// <summary>
	/// Deadline for a regular order: after orderDelayTime seconds without a tap, it locks the
	/// buttons and calls CheckMenu(-1). That value never matches an order, so it takes the miss
	/// path; a tap stops this coroutine first.
	/// </summary>
	private IEnumerator OrderTimer ()
	{
		Debug.Log ("order : " + orderDelayTime);
		// Enforces the floor after CheckMenu's decrements, so 0.6 becomes 0.62.
		orderDelayTime = Mathf.Max (orderDelayMinTime, orderDelayTime);

		if (orderMenuType == 6) {
			orderDelayTime = 3f;
		}

		float time = 0f;
		while (orderDelayTime > time) {
			time += Time.deltaTime;
			yield return null;
		}

		isRed = isYellow = isBlue = true;

		if (orderMenuType == 6) {
			finishCountLabel.enabled = false;
		}

		StartCoroutine ("CheckMenu", -1);
		yield return null;
	}

	// 서빙 종료
	private void ServingEnd ()
	{
		// Hides the bubble and the three slots; the flags are set to false here, which is the
		// unlocked state for the click handlers.
		isRed = isYellow = isBlue = false;
		

		speechBubble.enabled = false;
		speechBubbleMenu.enabled = false;

		menu01.enabled = false;
		menu02.enabled = false;
		menu03.enabled = false;

	}

	// 주문 확인 로직
	private IEnumerator CheckMenu (int selectMenuType)
	{

		// Judges one answer, where selectMenuType is a slot's drink, -1 for a miss, or menu02Type
		// from the finish path. Each call shortens the next deadline, scores or penalises, and
		// marks the front guest. It then either rotates the guests and calls Order after 0.2 s or,
		// after the final order, ends the round.
		orderDelayTime -= orderDelayInterval;


		// 준비되는 
		UISprite tmpGuest01 = null;
		UISprite tmpGuest02 = null;
		UISprite tmpGuest03 = null;
		int guestType = 0;
		int pos = 0;
		bool isO = false;
		
		if (selectMenuType == orderMenuType) {

			StopCoroutine ("CheckCombo");
			PlaySound((int)CAFESOUND.SUCCESS);

			scoreCount++;
			// The combo display and counter grow through the 40th regular order; the final order
			// (count 41) does not raise the combo.
			if(currentCount <= maxCount){
				ui.UpdateCombo (++comboCount);
			}
			if (isFeverCheck == false) {
				feverCount++;
				totalScore += comboCount * itemScore;
			} else {

				totalScore += comboCount * itemScore *feverScore;
			}

			
			// Fever starts on the 15th counted answer, and only while currentCount is under 40, so
			// not on the last regular order or the final one.
			if (isFeverCheck == false && feverCount == 15 && currentCount < maxCount) {
				isFeverCheck = true;
				StartCoroutine ("feverAnimation");
			}

		
			
			// currentCount % 3 picks the front guest (1 → guest01, 2 → guest02, 0 → guest03),
			// matching the rotation that NextOrderSetting performs, with the other two listed in
			// drawing order behind it.
			if (currentCount % 3 == 1) {
				tmpGuest01 = guest01;
				tmpGuest02 = guest02;
				tmpGuest03 = guest03;
				guestType = guest01Type;
				pos = 1;
				isO = true;
			} else if (currentCount % 3 == 2) {
				tmpGuest01 = guest02;
				tmpGuest02 = guest03;
				tmpGuest03 = guest01;
				guestType = guest02Type;
				pos = 2;
				isO = true;
			} else if (currentCount % 3 == 0) {
				tmpGuest01 = guest03;
				tmpGuest02 = guest01;
				tmpGuest03 = guest02;
				guestType = guest03Type;
				pos = 3;
				isO = true;
				
			}
			SetEffect (tmpGuest01, guestType, pos, isO);

		} else { // 주문 실패 경우.
			PlaySound((int)CAFESOUND.FAIL);
			// Shake applies the time, combo and fever penalties over the next 0.2 s while this
			// coroutine continues.
			StartCoroutine ("Shake");

			if (currentCount % 3 == 1) {
				tmpGuest01 = guest01;
				tmpGuest02 = guest02;
				tmpGuest03 = guest03;
				guestType = guest01Type;
				pos = 1;
				isO = false;
			} else if (currentCount % 3 == 2) {
				tmpGuest01 = guest02;
				tmpGuest02 = guest03;
				tmpGuest03 = guest01;
				guestType = guest02Type;
				pos = 2;
				isO = false;
			} else if (currentCount % 3 == 0) {
				tmpGuest01 = guest03;
				tmpGuest02 = guest01;
				tmpGuest03 = guest02;
				guestType = guest03Type;
				pos = 3;
				isO = false;
				
			}
			SetEffect (tmpGuest01, guestType, pos, isO);

		}

		// 현재 카운터가 체크 카운터보다 작을때.
		if (currentCount <= maxCount) {
			// Up to the 40th order, the result shows for 0.2 s before the guests rotate and the
			// next order is built. For the final order (currentCount 41), the finish button is
			// removed instead and the round ends.
			yield return new  WaitForSeconds (0.2f);
			NextOrderSetting (tmpGuest01, tmpGuest02, tmpGuest03, pos);
			Order ();
		} else {
			StopCoroutine("finishAnimation");
			isRed = isYellow = isBlue = true;
			isTimer = false;
			isFinish = false;
			isFever = false;
			DestroyObject(finishObj);
			StartCoroutine ("moveSelectScene");
		}
		
		yield return null;
	}
	
	// 이펙트 설정 (o , x)
	private void SetEffect (UISprite currentGuest, int guestType, int guestPos, bool isO)
	{
		// Swaps the front guest to its o or x pose using the same type index, shows the matching
		// message at y = 305, and hides the speech bubble.
		if (isO) {
			currentGuest.spriteName = guestOSpriteNameList[guestType];
			orderResult.spriteName = "o_message";
			orderResultBg.spriteName = "o_effect";

			orderResult.transform.localPosition =  new Vector3(0,305 , 0);
			orderResultBg.transform.localPosition =  new Vector3(0,305 , 0);
			

			orderResult.enabled = true;
			orderResultBg.enabled = true;
		} else {
			currentGuest.spriteName = guestXSpriteNameList[guestType];
			orderResult.spriteName = "x_message";
			orderResultBg.spriteName = "x_effect";

			orderResult.transform.localPosition =  new Vector3(0,305 , 0);
			orderResultBg.transform.localPosition =  new Vector3(0,305 , 0);

			orderResult.enabled = true;
			orderResultBg.enabled = true;

		}
		speechBubble.enabled = false;
		speechBubbleMenu.enabled = false;
	}

	// 다음 주문 설정
	private void NextOrderSetting (UISprite currentGuest, UISprite nextGuest, UISprite nextNextGuest, int pos)
	{
		// The front guest moves to the back: MakeGuest gives it a new random type at its own slot
		// number, then it is tinted black at depth 8. The next guest comes forward white at depth
		// 10 with a punch-scale pop, and the third becomes grey at depth 9.
		PlaySound((int)CAFESOUND.CHANGE);
		orderResult.enabled = false;
		orderResultBg.enabled = false;
		menu01.enabled = false;
		menu02.enabled = false;
		menu03.enabled = false;
		currentGuest.depth = 8;
		MakeGuest(currentGuest, pos);
		currentGuest.color = Color.black;

		nextGuest.color = Color.white; 
		nextGuest.depth = 10;
		nextNextGuest.color = Color.grey;
		nextNextGuest.depth = 9;

		iTween.PunchScale(nextGuest.gameObject, Vector3.one * 0.15f, 0.9f);

	}

	

	// ------------------------ 피니쉬 버튼 관련---------------------------

	private IEnumerator FinishTime ()
	{
		// Drains the finish border at 0.3 per second, about 3.3 s from full. When it reaches zero,
		// the button is removed and finishCount is judged: exactly 0 succeeds, while too few or
		// too many taps fail through CheckMenu(-1).
		isRed = isYellow = isBlue = true;
		while (isFinishTimer) {
			if (finishBoader.fillAmount == 0) {
				isFinishTimer = false;
				isRight = false;
				StopCoroutine ("FinishEffect");
				DestroyObject (finishObj);
				if (finishCount == 0) {
					bg.color = Color.white;

					ui.UpdateMessage ("FINISH SUCCESS");
					StartCoroutine("Particles");
					// The exact-count finish adds a flat 5 points, and CheckMenu is given
					// menu02Type (6), so it counts as a correct answer. CheckMenu then starts
					// moveSelectScene, once, for the final order.
					scoreCount += 5;
					isTimer = false;
					isFinish = false;
					isFever = false;
					PlaySound ((int)CAFESOUND.FINISH_SUCCESS);

					StopCoroutine ("OrderTimer");
					StartCoroutine ("CheckMenu", menu02Type);
					StopCoroutine ("finishAnimation");
				} else {

					PlaySound ((int)CAFESOUND.FINISH_FAIL);
					bg.color = Color.red;
					ui.UpdateMessage ("FINISH FAIL");
					StartCoroutine ("CheckMenu", -1);
					StopCoroutine ("finishAnimation");
				}

				break;
			}
			finishBoader.fillAmount -= 0.3f * Time.deltaTime;

			// isRight is both the one-shot guard and the loop flag for FinishEffect, so the
			// flashing starts once below 0.3 and stops when the border empties.
			if (finishBoader.fillAmount < 0.3 && isRight == false) {
				isRight = true;
				StartCoroutine ("FinishEffect");
			}
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Alternates the background between red and white every 0.05 s while isRight holds; the finish
	/// outcome then sets the final colour.
	/// </summary>
	private IEnumerator FinishEffect ()
	{
		while (isRight) {
			bg.color = Color.red;
			yield return new WaitForSeconds (0.05f);
			bg.color = Color.white;
			yield return new WaitForSeconds (0.05f);
		}
	}
	/// <summary>
	/// Pulses the push prompt between scale 1.5 and 1, one second each way; Timer stops it and
	/// resets the scale once the player taps again.
	/// </summary>
	private IEnumerator PushEffect ()
	{
		while (isQuiescence) {
			LeanTween.scale (push.gameObject, new Vector3(1.5f,1.5f,1.5f) , 1f);
			yield return new WaitForSeconds (1f);
			LeanTween.scale (push.gameObject,  new Vector3(1f,1f,1f) , 1f);
			yield return new WaitForSeconds (1f);
		}
	}
	// 사운드 설정.
	private void PlaySound (int index)
	{
		// index is a CAFESOUND ordinal into AudioDatas.
		sceneAudioController.PlayOneShot (sceneAudioController.AudioDatas [index].clip);
	}


	// ------------------------ 배경사운드--------------
	private void PlayTimeSound (int index)
	{
		sceneAudioController.TimePlayOneShot (sceneAudioController.AudioDatas [index].clip);
	}
	private void PlayTimeStop ()
	{
		sceneAudioController.TimeStop ();
	}

	private void PlayBGSound (int index)
	{
		sceneAudioController.MainBgPlayLoop (sceneAudioController.AudioDatas [index].clip);
	}

	private void PlayBGStop ()
	{
		sceneAudioController.MainBgStop ();
	}

	private void PlayFeverBGSound (int index)
	{
		sceneAudioController.FeverBgPlayLoop (sceneAudioController.AudioDatas [index].clip);
	}
	
	private void PlayFeverBGStop ()
	{
		sceneAudioController.FeverBgStop ();
	}
	private void PlayFinishBGSound (int index)
	{
		sceneAudioController.FinishBgPlayLoop (sceneAudioController.AudioDatas [index].clip);
	}
	
	private void PlayFinishBGStop ()
	{
		sceneAudioController.FinishBgStop ();
	}

	// 콤보 점수 설정.
	private IEnumerator CheckCombo ()
	{
		// Combo window: if no correct answer stops this within comboTime of the order appearing,
		// the combo is banked and reset. A correct answer at 1.3 s therefore first loses the combo
		// here, then starts a new one at 1.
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
	
	// 평가 
	public string GetGrade (float score)
	{
		// Thresholds are tested from S downward and the first one the score meets wins, so grades
		// come out in rank order only when gradeMinScores descends from S to E; anything below E
		// gives F.
		if (score >= gradeMinScores [(int)Define.COFFEEGRADE.S]) {
			return "S";
		} else if (score >= gradeMinScores [(int)Define.COFFEEGRADE.A]) {
			return "A";
		} else if (score >= gradeMinScores [(int)Define.COFFEEGRADE.B]) {
			return "B";
		} else if (score >= gradeMinScores [(int)Define.COFFEEGRADE.C]) {
			return "C";
		} else if (score >= gradeMinScores [(int)Define.COFFEEGRADE.D]) {
			return "D";
		} else if (score >= gradeMinScores [(int)Define.COFFEEGRADE.E]) {
			return "E";
		} else {
			return "F";
		}
	}
	
	/// <summary>
	/// Bonus by combo / 4: 4–7 gives 1, 8–11 gives 2, 12–15 gives 4, and so on up to 32–35, which
	/// gives 19. Combos under 4 and from 36 to 39 match no case and give 0, and exactly 40, the
	/// full run of regular orders, gives 25.
	/// </summary>
	private int GetComboToScore (int comboCount)
	{
		int score = 0;
		switch (comboCount / 4) {
		case 1:
			score = 1;
			break;
		case 2:
			score = 2;
			break;
		case 3:
			score = 4;
			break;
		case 4:
			score = 5;
			break;
		case 5:
			score = 8;
			break;
		case 6:
			score = 11;
			break;
		case 7:
			score = 15;
			break;
		case 8:
			score = 19;
			break;
		}
		
		if (comboCount == 40) {
			score = 25;
		}
		return score;
	}
	
	// 게임 종료.
	private void GameEnd ()
	{
		// Stops the order, finish and judging coroutines by name, so no order advances and no
		// answer is judged after the time-out.
		StopCoroutine ("OrderTimer");
		StopCoroutine ("redayFinish");
		StopCoroutine ("FinishTime");
		StopCoroutine ("CheckMenu");
		StopCoroutine ("finishAnimation");
	}
}
