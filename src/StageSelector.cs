/*
 * Shows four stage slots based on saved progress and opens the chosen stage. init reads the saved
 * current and next stage through UserDataManager, fills each slot's background and title sprites
 * for a run of consecutive stages, and unlocks slots through flags that the click handlers check.
 * When the saved next stage is ahead, one more slot is unlocked, movePan slides the panel and the
 * next stage is saved as current. MoveStage records the chosen stage, sets its game type and loads
 * ExplainScene.
 */
using UnityEngine;
using System.Collections;

public class StageSelector : MonoBehaviour
{
	
	// Sound
	private enum MODESOUND
	{
		/// <summary>
		/// Values index sceneAudioController.AudioDatas directly: BG 0, SELECT 1, MOVE 2.
		/// </summary>
		BG, 
		SELECT,
		MOVE
	}

	private UIAtlas gameAtlas01;
	private UIAtlas gameAtlas02;
	public UISceneAudioController sceneAudioController;
	public UISprite stageBack01;
	public UISprite stageTitle01;
	public UISprite stageBack02;
	public UISprite stageTitle02;
	public UISprite stageBack03;
	public UISprite stageTitle03;
	public UISprite stageBack04;
	public UISprite stageTitle04;
	/// <summary>
	/// Stage number each slot shows, set by init and passed to MoveStage when that slot is clicked.
	/// </summary>
	private int stageNumber01;
	private int stageNumber02;
	private int stageNumber03;
	private int stageNumber04;

	/// <summary>
	/// Unlock flags per slot; a click handler acts only when its flag is true.
	/// </summary>
	private bool isstage01;
	private bool isstage02;
	private bool isstage03;
	private bool isstage04;

	public GameObject panel;

	private int currentStage;
	private int nextStage; 

	/// <summary>
	/// Target local y for movePan: -650 when the layout starts at stage 1, -1300 when it starts one
	/// stage before the current one.
	/// </summary>
	private float itemPosOffY;

	void Start ()
	{
		init ();
		PlayBGSound ((int)MODESOUND.BG);
	}
	
	void Update ()
	{
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				// Android back key returns to the title scene whenever it is pressed.
				Application.LoadLevel ("title");
			}
		}
	}
	
	private void init ()
	{
		gameAtlas01 = Resources.Load("Images/2D_Images/stagemap/stageMap_01Atlas", typeof(UIAtlas)) as UIAtlas;
		gameAtlas02 = Resources.Load("Images/2D_Images/stagemap/stageMap_02Atlas", typeof(UIAtlas)) as UIAtlas; 
 
		//세이브 된 스테이지 정보를 가저온다.
		currentStage = Singleton <UserDataManager>.Instance.GetIntFromPlayerPrefs (Constants.PlayerPrefKeys.CURRENT_STAGE);
		// A stored current stage of 0 marks first use: current and next are both written as 1 and
		// current is read back, so it becomes 1.
		if (currentStage == 0) { 
			//current와 다음 nextstage 스테이지를 구분하기위해 나눈다.
			Singleton <UserDataManager>.Instance.SetIntAtPlayerPrefs (Constants.PlayerPrefKeys.CURRENT_STAGE, 1);
			Singleton <UserDataManager>.Instance.SetIntAtPlayerPrefs (Constants.PlayerPrefKeys.NEXT_GAME_STAGE, 1);
			currentStage = Singleton <UserDataManager>.Instance.GetIntFromPlayerPrefs (Constants.PlayerPrefKeys.CURRENT_STAGE);
		}
		Debug.Log("currentStage : " + currentStage + "nextStage : " + nextStage);

		nextStage = Singleton <UserDataManager>.Instance.GetIntFromPlayerPrefs (Constants.PlayerPrefKeys.NEXT_GAME_STAGE);
		// A next-stage value of 0 also forces the layout to start at stage 1.
		if (nextStage == 0) {
			currentStage = 1;
		}
		//stage에 따른 기본 스프라이트를 지정해준다.
		if (currentStage > 1) {
			// From stage 2 on, the slots show current-1 through current+2 and slot 2, the current
			// stage, is unlocked; the panel starts at y -650 so it can slide on to -1300. Example:
			// current 3 shows stages 2, 3, 4 and 5.
			isstage02 = true;
			panel.transform.localPosition = new Vector3 (0, -650, 0);
			itemPosOffY = -1300;
			stageBack01.spriteName = "freemode_" + ConvertStageIndex (currentStage - 1);
			stageTitle01.spriteName = "stage_" + ConvertStageIndex (currentStage - 1);
			stageNumber01 = currentStage-1;

			stageBack02.spriteName = "freemode_" + ConvertStageIndex (currentStage);
			stageTitle02.spriteName = "stage_" + ConvertStageIndex (currentStage);
			stageNumber02 = currentStage;

			stageBack03.spriteName = "freemode_" + ConvertStageIndex (currentStage + 1);
			stageTitle03.spriteName = "stage_" + ConvertStageIndex (currentStage + 1);
			stageNumber03 = currentStage+1;

			stageBack04.spriteName = "freemode_" + ConvertStageIndex (currentStage + 2);
			stageTitle04.spriteName = "stage_" + ConvertStageIndex (currentStage + 2);
			stageNumber04 = currentStage+2;
		} else {
			// At stage 1 the slots show stages 1 to 4 with only slot 1 unlocked.
			isstage01 = true;
			itemPosOffY = -650;
			stageBack01.spriteName = "freemode_" + ConvertStageIndex (currentStage);
			stageTitle01.spriteName = "stage_" + ConvertStageIndex (currentStage);
			stageNumber01 = currentStage;
			
			stageBack02.spriteName = "freemode_" + ConvertStageIndex (currentStage + 1);
			stageTitle02.spriteName = "stage_" + ConvertStageIndex (currentStage + 1);
			stageNumber02 = currentStage+1;
			
			stageBack03.spriteName = "freemode_" + ConvertStageIndex (currentStage + 2);
			stageTitle03.spriteName = "stage_" + ConvertStageIndex (currentStage + 2);
			stageNumber03 = currentStage+2;
			
			stageBack04.spriteName = "freemode_" + ConvertStageIndex (currentStage + 3);
			stageTitle04.spriteName = "stage_" + ConvertStageIndex (currentStage + 3);		
			stageNumber04 = currentStage+3;
		}
		//다음 스테이지 정보에 따라서 다음 스테이지를 오픈해준다.
		if (currentStage < nextStage) { 
			// When saved progress is ahead, the slot right after the current stage is unlocked
			// (slot 2 at stage 1, slot 3 otherwise, matching the two layouts), the panel slides
			// after a second, and next is saved as current so this unlock runs only once per
			// advance.
			if(currentStage == 1){
				isstage02 = true;
			}else{
				isstage03 = true;
			}
			StartCoroutine("movePan");
			Singleton <UserDataManager>.Instance.SetIntAtPlayerPrefs (Constants.PlayerPrefKeys.CURRENT_STAGE, nextStage);			
		}
		
	}
	
	/// <summary>
	/// Click handler for slot 1; the other three follow the same pattern with their own flag and
	/// stage number.
	/// </summary>
	void Stage01Click ()
	{
		if(isstage01){
			MoveStage (stageNumber01);
		}
	}
	
	void Stage02Click ()
	{
		if(isstage02){
			MoveStage (stageNumber02);
		}
	}
	
	void Stage03Click ()
	{
		if(isstage03){
			MoveStage (stageNumber03);
		}
	}

	void Stage04Click ()
	{
		if(isstage04){
			MoveStage (stageNumber04);
		}
	}
	
	
	//페이지 넘버를 가르키는곳으로 이동한다.
	private void MoveStage (int idx)
	{
		PlaySound ((int)MODESOUND.SELECT);
		//게임모드 게임 타입에 따른 페이지 이동을 셋팅
		//gameType 1 = sec 2= point
		Singleton<UserDataManager>.Instance.currentStage = idx;
		// idx is stored on UserDataManager first; stages 1, 3, 4 and 9 set TIMING_GAME_MODE,
		// stages 2, 5 to 8 and 10 set TIME_GAME_MODE, each loading ExplainScene; any other number
		// loads nothing.
		switch(idx){
		case 1:
			Application.LoadLevel("ExplainScene");
			Singleton<UserDataManager>.Instance.gameType = Constants.TIMING_GAME_MODE;
			break;
		case 2:
			Application.LoadLevel("ExplainScene");
			Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE;
			break;
		case 3:
			Application.LoadLevel("ExplainScene");
			Singleton<UserDataManager>.Instance.gameType = Constants.TIMING_GAME_MODE;
			break;
		case 4:
			Application.LoadLevel("ExplainScene");
			Singleton<UserDataManager>.Instance.gameType = Constants.TIMING_GAME_MODE;
			break;
		case 5:
			Application.LoadLevel("ExplainScene");
			Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE;
			break;
		case 6:
			Application.LoadLevel("ExplainScene");
			Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE;
			break;
		case 7:
			Application.LoadLevel("ExplainScene");
			Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE;
			break;
		case 8:
			Application.LoadLevel("ExplainScene");
			Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE;
			break;
		case 9:
			Application.LoadLevel("ExplainScene");
			Singleton<UserDataManager>.Instance.gameType = Constants.TIMING_GAME_MODE;
			break;
		case 10:
			Application.LoadLevel("ExplainScene");
			Singleton<UserDataManager>.Instance.gameType = Constants.TIME_GAME_MODE;
			break;
		}
	}

	//Testing
	void Test(){
		Debug.Log("AA");
		StartCoroutine("movePan");
	}

	//pan을 움직여준다.
	IEnumerator movePan(){
		// One-second delay, then the move sound and a one-second bounce tween of the panel's local
		// y to itemPosOffY.
		yield return new WaitForSeconds(1);
		PlaySound ((int)MODESOUND.MOVE);
		LeanTween.moveLocalY(panel, itemPosOffY, 1f).setEase(LeanTweenType.easeOutBounce);
	}
	
	//사운드 재생 Helper
	void PlaySound(int index){
		sceneAudioController.PlayOneShot (sceneAudioController.AudioDatas[index].clip);
	}
	
	//배경음 재생
	void PlayBGSound(int index){
		sceneAudioController.MainBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}
	
	//배경음 정지
	void PlayBGStop(){
		sceneAudioController.MainBgStop();
	}
	
	//피버타임 배경음 재생
	void PlayFeverBGSound(int index){
		sceneAudioController.FeverBgPlayLoop (sceneAudioController.AudioDatas[index].clip);
	}
	
	//피버타임 배경음 정지
	void PlayFeverBGStop(){
		sceneAudioController.FeverBgStop ();
	}

	//스테이지 숫자에따른 스프라이트 값을 변경해준다.
	private string ConvertStageIndex (int stageIdx)
	{
		// Pads stage numbers below 10 with a leading zero to match the sprite names: 3 gives "03"
		// and so "freemode_03", while 12 stays "12".
		string idx = null;
		//10보다 작을때 스프라이트 네이밍컨벤션이랑 같이  앞에 0 을 붙여준다.
		if(stageIdx <10){
			idx = "0"+stageIdx;
		}else{
			idx =  string.Empty + stageIdx;
		}
		return idx;
	}

}
