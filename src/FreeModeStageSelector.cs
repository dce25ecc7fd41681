/*
 * Runs the free-mode stage list. It labels all ten stages, shows each stage's stored grade,
 * scrolls the list to the stage last stored in UserDataManager, and opens the chosen stage. Update
 * applies the detected language one frame after Start and returns to the title scene on the
 * Android back key. Each Open method writes currentStage and gameType to UserDataManager before
 * loading ExplainScene, which reads currentStage to decide what it shows. Most grades come from
 * GetGrade, where a higher score is better; stage 8 is graded in seconds, where less is better.
 */
using UnityEngine;

public class FreeModeStageSelector : MonoBehaviour
{
	public UISceneAudioController sceneAudioController;
  	private enum MODESOUND
	{
		BG,
		SELECT
	}
	
	public UILocalize stage01;
	public UILocalize stage02;
	public UILocalize stage03;
	public UILocalize stage04;
	public UILocalize stage05;
	public UILocalize stage06;
	public UILocalize stage07;
	public UILocalize stage08;
	public UILocalize stage09;
	public UILocalize stage10;

	public UIPanel scrollView;

	public UISprite stageGrade01;
	public UISprite stageGrade02;
	public UISprite stageGrade03;
	public UISprite stageGrade04;
	public UISprite stageGrade05;
	public UISprite stageGrade06;
	public UISprite stageGrade07;
	public UISprite stageGrade08;
	public UISprite stageGrade09;
	public UISprite stageGrade10;

	private UIAtlas gameAtlas01;

	private bool isChange;

	private string currentSystemLanguage1 = string.Empty;
	private string currentSystemLanguage2 = string.Empty;
	private string currentLanguageText = string.Empty;
	private string currentLanguage = string.Empty;

	void Start(){
		PlayBGSound((int)MODESOUND.BG);
		InitAtlas();
		Screen.SetResolution (720, 1280, true);
		InitLanguage();
		SetStage();
		SetGrade();
		// currentStage still holds the stage last stored, so the list opens scrolled to that
		// stage.
		ScrollViewPostion(Singleton<UserDataManager>.Instance.currentStage);
	}

	void Update () 
	{ 
		if(isChange){
			isChange = false;
			Localization.language = currentLanguage;
		}
		// Escape is how Unity reports the Android back button, so this check runs only on Android.
		if(Application.platform == RuntimePlatform.Android){
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				Application.LoadLevel("title");
			}
		}
	}

	private void InitAtlas(){
		gameAtlas01 = Resources.Load("Images/2D_Images/game_ex/game_ex_02Atlas", typeof(UIAtlas)) as UIAtlas;
	}

	/// <summary>
	/// Each label gets a fixed two-digit key, e.g. StageTitle07 for the seventh entry.
	/// </summary>
	private void SetStage(){
		stage01.key = Constants.STAGE_TITLE+"01";
		stage02.key = Constants.STAGE_TITLE+"02";
		stage03.key = Constants.STAGE_TITLE+"03";
		stage04.key = Constants.STAGE_TITLE+"04";
		stage05.key = Constants.STAGE_TITLE+"05";
		stage06.key = Constants.STAGE_TITLE+"06";
		stage07.key = Constants.STAGE_TITLE+"07";
		stage08.key = Constants.STAGE_TITLE+"08";
		stage09.key = Constants.STAGE_TITLE+"09";
		stage10.key = Constants.STAGE_TITLE+"10";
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
		// Same detection as ExplainSceneManager; currentLanguage is applied in Update through
		// isChange, while currentLanguageText keeps the matching three-letter form, eng or kor.
		if (currentSystemLanguage1.Equals("English")|| currentSystemLanguage2.Equals ("en")) {
			currentLanguage = "English";
			currentLanguageText = "eng";
		} else if (currentSystemLanguage1.Equals("Korean") || currentSystemLanguage2.Equals ("ko")) {
			currentLanguage = "Korean";
			currentLanguageText = "kor";
		} else {
			currentLanguage = "Korean";
			currentLanguageText = "kor";
		}
		
		isChange=true;
	}

	/// <summary>
	/// Each Open method follows the same steps: play the select sound, store the stage number and
	/// its gameType, then load ExplainScene.
	/// </summary>
	private void OpenHotdogGame(){
		PlaySound((int)MODESOUND.SELECT);
		Singleton<UserDataManager>.Instance.currentStage = 1;
		Singleton<UserDataManager>.Instance.gameType =Constants.TIMING_GAME_MODE;
		Application.LoadLevel("ExplainScene");
	}
	/// <summary>
	/// Stages 2, 5, 6, 7, 8 and 10 store TIME_GAME_MODE; stages 1, 3, 4 and 9 store
	/// TIMING_GAME_MODE.
	/// </summary>
	private void OpenEyeTestGame(){
		PlaySound((int)MODESOUND.SELECT);
		Singleton<UserDataManager>.Instance.currentStage = 2;
		Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE;
		Application.LoadLevel("ExplainScene");
	}
	private void OpenOdangGame(){
		PlaySound((int)MODESOUND.SELECT);
		Singleton<UserDataManager>.Instance.currentStage = 3;
	    Singleton<UserDataManager>.Instance.gameType =Constants.TIMING_GAME_MODE;
		Application.LoadLevel("ExplainScene");
	}
	private void catchRoachGame(){
		PlaySound((int)MODESOUND.SELECT);
		Singleton<UserDataManager>.Instance.currentStage = 4 ;
		Singleton<UserDataManager>.Instance.gameType =Constants.TIMING_GAME_MODE;
		Application.LoadLevel("ExplainScene");
	}
	private void OpenVirusKillGame(){
		PlaySound((int)MODESOUND.SELECT);
		Singleton<UserDataManager>.Instance.currentStage = 5;
		Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE;
		Application.LoadLevel("ExplainScene");
	}
	private void OpenFishCuttingGame(){
		PlaySound((int)MODESOUND.SELECT);
		Singleton<UserDataManager>.Instance.currentStage = 6;
		Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE;
		Application.LoadLevel("ExplainScene");
	}
	private void OpenColoredPageGame(){
		PlaySound((int)MODESOUND.SELECT);
		Singleton<UserDataManager>.Instance.currentStage = 7;
		Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE ;
		Application.LoadLevel("ExplainScene");
	}
	private void OpenmarbleGame(){
		PlaySound((int)MODESOUND.SELECT);
		Singleton<UserDataManager>.Instance.currentStage = 8;
		Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE;
		Application.LoadLevel("ExplainScene");
	}
	private void matchActionGame(){
		PlaySound((int)MODESOUND.SELECT);
		Singleton<UserDataManager>.Instance.currentStage = 9;
		Singleton<UserDataManager>.Instance.gameType =Constants.TIMING_GAME_MODE;
		Application.LoadLevel("ExplainScene");
	}
	private void CafeSceneGame(){
		PlaySound((int)MODESOUND.SELECT);
		Singleton<UserDataManager>.Instance.currentStage = 10;
		Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE;
		Application.LoadLevel("ExplainScene");
	}

	
	/// <summary>
	/// MODESOUND values index AudioDatas: BG is 0 and SELECT is 1, so the clip list must keep that
	/// order.
	/// </summary>
	private void PlaySound(int index) {
		sceneAudioController.PlayOneShot (sceneAudioController.AudioDatas[index].clip);
	}
	private void PlayBGSound(int index) {
		sceneAudioController.MainBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}
	private void PlayBGStop() {
		sceneAudioController.MainBgStop();
	}
	private void PlayFeverBGSound(int index) {
		sceneAudioController.FeverBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}
	private void PlayFeverBGStop() {
		sceneAudioController.FeverBgStop();
	}
	/// <summary>
	/// Moves the list toward the given stage's entry. From stage 2 on, position y is 727 +
	/// 790*(index-2) and clipOffset y is -790*(index-1), e.g. index 4 gives 2307 and -2370. Index 1
	/// or any value outside 1 to 10 keeps the panel as placed in the scene.
	/// </summary>
	private void ScrollViewPostion(int index){
		switch(index){
		case 1:
			break;
		case 2:
			scrollView.transform.localPosition = new Vector3(0,727,0);
			scrollView.clipOffset = new Vector2(0,-790);
			break;
		case 3:
			scrollView.transform.localPosition = new Vector3(0,1517,0);
			scrollView.clipOffset = new Vector2(0,-1580);
			break;
		case 4:
			scrollView.transform.localPosition = new Vector3(0,2307,0);
			scrollView.clipOffset = new Vector2(0,-2370);
			break;
		case 5:
			scrollView.transform.localPosition = new Vector3(0,3097,0);
			scrollView.clipOffset = new Vector2(0,-3160);
			break;
		case 6:
			scrollView.transform.localPosition = new Vector3(0,3887,0);
			scrollView.clipOffset = new Vector2(0,-3950);
			break;
		case 7:
			scrollView.transform.localPosition = new Vector3(0,4677,0);
			scrollView.clipOffset = new Vector2(0,-4740);
			break;
		case 8:
			scrollView.transform.localPosition = new Vector3(0,5467,0);
			scrollView.clipOffset = new Vector2(0,-5530);
			break;
		case 9:
			scrollView.transform.localPosition = new Vector3(0,6257,0);
			scrollView.clipOffset = new Vector2(0,-6320);
			break;
		case 10:
			scrollView.transform.localPosition = new Vector3(0,7047,0);
			scrollView.clipOffset = new Vector2(0,-7110);
			break;
		}
	}

	/// <summary>
	/// Reads each stage's stored result and sets its grade sprite. Stages 1 to 7, 9 and 10 pass
	/// GetGrade a table of six minimum scores, best grade first; stage 8 is graded inline by
	/// seconds.
	/// </summary>
	private void SetGrade(){
		// Minimum scores for s, a, b, c, d and e in that order; a score below the last gives f.
		float[] scores01 = new float[]{160f, 140f, 120f, 110f, 100f, 90f};
		string currentGrade01 = GetGrade(stageGrade01, Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_01), scores01);
		stageGrade01.spriteName = currentGrade01;
		
		
		
		
		// 2
		float[] scores02 = new float[]{130f, 120f, 110f, 100f, 90f, 80f};
		string currentGrade02 = GetGrade(stageGrade02, Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_02), scores02);
		stageGrade02.spriteName = currentGrade02;
		
		
		
		// 3
		float[] scores03 = new float[]{55f, 45f, 35f, 30f, 25f, 20f};
		string currentGrade03 = GetGrade(stageGrade03, Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_03), scores03);
		stageGrade03.spriteName = currentGrade03;
		
		
		
		// 4
		float[] scores04 = new float[]{300f, 200f, 150f, 100f ,70f, 40f};
		string currentGrade04 = GetGrade(stageGrade04, Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_04), scores04);
		stageGrade04.spriteName = currentGrade04;
		
		
		
		
		// 5
		float[] scores05 = new float[]{140f, 120f, 110f, 100f, 90f, 80f};
		string currentGrade05 = GetGrade(stageGrade05, Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_05), scores05);
		stageGrade05.spriteName = currentGrade05;
		
		// 6
		float[] scores06 = new float[]{80f, 65f, 55f, 45f, 40f, 35f};
		string currentGrade06 = GetGrade(stageGrade06, Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_06), scores06);
		stageGrade06.spriteName = currentGrade06;
		
		// 7
		float[] scores07 = new float[]{60f, 50f, 45f, 40f, 35f, 30f};
		string currentGrade07 = GetGrade(stageGrade07, Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_07), scores07);
		stageGrade07.spriteName = currentGrade07;
		
		

		
		// 9
		float[] scores09 = new float[]{45f, 35f, 30f, 25f, 20f, 15f};
		string currentGrade09 = GetGrade(stageGrade09, Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_09), scores09);
		stageGrade09.spriteName = currentGrade09;
		
		
		
		
		// 10
		float[] scores10 = new float[]{55f, 50f, 45f, 40f, 35f, 30f};
		string currentGrade10 = GetGrade(stageGrade10, Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_10), scores10);
		stageGrade10.spriteName = currentGrade10;
		// Stage 8 is graded by time, where lower is better, so it cannot use GetGrade's descending
		// score table.
		int resultSeconds = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_08);
		Debug.Log ("resultSeconds"+resultSeconds);

		// As in GetGrade, a stored 1 leaves the sprite's enabled state as placed in the scene; any
		// other value shows it.
		if (resultSeconds != 1) {
			stageGrade08.enabled = true;
		}

		// The stored value is the time cut to whole seconds, so 14 stands for 14.x and gets the
		// grade MarbleManager gives 14<x<15; the bands match MarbleManager's.
		if(resultSeconds >= 15 ){
			stageGrade08.spriteName = "f";
		}else if(resultSeconds <15 && resultSeconds >= 14  ){
			stageGrade08.spriteName = "e";
		}else if(resultSeconds <14 && resultSeconds >= 13){
			stageGrade08.spriteName = "d";
		}else if(resultSeconds <13 && resultSeconds >= 11){
			stageGrade08.spriteName = "c";
		}else if(resultSeconds <11 && resultSeconds >= 10){
			stageGrade08.spriteName = "b";
		}else if(resultSeconds <10 && resultSeconds >= 9){
			stageGrade08.spriteName = "a";
		}else if(resultSeconds <9){
			// Under 9 seconds earns the best grade; e.g. 8 gives s and 12 gives c.
			stageGrade08.spriteName = "s";
		}




	}


	/// <summary>
	/// Returns the first grade whose minimum the score reaches, checking from best to worst, so
	/// gradeMinScores needs six entries in descending order. With stage 1's table
	/// {160,140,120,110,100,90}, a score of 125 fails 160 and 140 and passes 120, giving b;
	/// anything under 90 gives f. A score of exactly 1 returns an empty name without enabling the
	/// sprite; every other score enables it.
	/// </summary>
	public string GetGrade(UISprite sprite,float score, float[] gradeMinScores){
		if(score == 1){
			return string.Empty;
		}
		
		sprite.enabled = true;
		if(score >= gradeMinScores[0])
			return "s";
		
		if (score >= gradeMinScores[1])
			return "a";
		
		if (score >= gradeMinScores[2])
			return "b";
		
		if (score >= gradeMinScores[3])
			return "c";
		
		if (score >= gradeMinScores[4])
			return "d";
		
		if (score >= gradeMinScores[5])
			return "e";

		return "f";
	}
}
