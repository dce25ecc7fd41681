/*
 * Runs the results screen. Start reads the grade from UserDataManager, picks the grade,
 * explanation and pass or fail sprites, sets the three O/X marks and the background track, and in
 * story mode unlocks the next stage for passing grades. It then tweens the panel and result into
 * place and starts DisplayOX and ChangeGrade side by side. ChangeGrade shuffles through the grade
 * sprites, settles on the real one, sets isAnimation and starts NextStage, which loads the mode's
 * scene after two seconds. isAnimation also lets Update leave earlier on a touch or the Android
 * back key.
 */
using UnityEngine;
using System.Collections;

public class ResultManager : MonoBehaviour {
	
	public UISceneAudioController sceneAudioController;
	
	enum EXPLAINSOUND {
		SUCCESS,
		FAIL
	};
	
	public string grade;


	/// <summary>
	/// Both arrays are indexed by gradeIndex, from S=0 to F=6, so each needs at least seven
	/// entries.
	/// </summary>
	public Sprite[] spr_grades;
	public Sprite[] spr_gradeExplains;
	public UI2DSprite ui2d_grade;
	public UI2DSprite ui2d_gradeExplain;
	public Sprite spr_pass;
	public Sprite spr_fail;
	public UI2DSprite ui2d_pass;

	public Sprite spr_o;
	public Sprite spr_x;
	/// <summary>
	/// Exactly three marks are used, at indexes 0 to 2.
	/// </summary>
	public UI2DSprite[] ui2d_oxs;

	public GameObject panel;
	public GameObject result;

	bool isStoryMode;
	int currentStage;
	

	/// <summary>
	/// Stays false until ChangeGrade finishes, which blocks an early exit from Update.
	/// </summary>
	bool isAnimation;
	int gradeIndex;
	



	public UISprite spr_lightL;
	public UISprite spr_lightR;

	
	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, so the tweens and waits below play out over
	/// about three seconds after setup.
	/// </summary>
	IEnumerator Start () {
		Screen.SetResolution(720, 1280, true);
		grade = Singleton<UserDataManager>.Instance.gameGrade;
		StartCoroutine("IEnum_aniLight");
		
		int mode = Singleton<UserDataManager>.Instance.GetGameMode();

		// The grade sprites stay hidden until ChangeGrade enables them.
		ui2d_grade.enabled = false;
		ui2d_gradeExplain.enabled = false;
		// currentStage is read only in story mode; in other modes it stays 0, and isStoryMode
		// being false skips the stage checks.
		if ( mode == (int)Constants.GameMode.STROY_MODE ) {
			isStoryMode = true;
			currentStage = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs( Constants.PlayerPrefKeys.CURRENT_STAGE );
			Debug.Log ("result manager currentStage : " + currentStage );
		}

		// S, A and B pass and play track 0; C to F fail and play track 1. The mark counts are S/A
		// 3, B/C 2, D/E 1 and F 0. Any other string matches no case, which leaves gradeIndex at 0
		// and the sprites unset.
		switch (grade) {
		case "S" : {
			gradeIndex = 0;
			
			ui2d_grade.sprite2D = spr_grades[0];
			ui2d_gradeExplain.sprite2D = spr_gradeExplains[0];
			ui2d_pass.sprite2D = spr_pass;
			SetOx(3);

			// A pass in story mode below stage 10 stores currentStage + 1 as NEXT_GAME_STAGE, so
			// clearing stage 4 stores 5; at stage 10 nothing is stored.
			if( isStoryMode && currentStage < 10) {
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs( Constants.PlayerPrefKeys.NEXT_GAME_STAGE, currentStage +1 );
				Debug.Log (Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.NEXT_GAME_STAGE));
			}
			PlayBGSound(0);
			
			break;
		}
			
		case "A" : {
			gradeIndex = 1;
			
			ui2d_grade.sprite2D = spr_grades[1];
			ui2d_gradeExplain.sprite2D = spr_gradeExplains[1];
			ui2d_pass.sprite2D = spr_pass;
			SetOx(3);

			if( isStoryMode && currentStage < 10) {
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs( Constants.PlayerPrefKeys.NEXT_GAME_STAGE, currentStage +1 );
				Debug.Log (Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.NEXT_GAME_STAGE));
			}
			PlayBGSound(0);
			break;
		}
			
		case "B" : {
			gradeIndex = 2;
			
			ui2d_grade.sprite2D = spr_grades[2];
			ui2d_gradeExplain.sprite2D = spr_gradeExplains[2];
			ui2d_pass.sprite2D = spr_pass;
			SetOx(2);

			if( isStoryMode && currentStage < 10) {
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs( Constants.PlayerPrefKeys.NEXT_GAME_STAGE, currentStage +1 );
				Debug.Log (Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.NEXT_GAME_STAGE));
			}
			PlayBGSound(0);
			break;
		}
			
		case "C" : {
			gradeIndex = 3;
			ui2d_grade.sprite2D = spr_grades[3];
			ui2d_gradeExplain.sprite2D = spr_gradeExplains[3];
			ui2d_pass.sprite2D = spr_fail;
			SetOx(2);
			
			PlayBGSound(1);
			
			break;
		}
			
		case "D" : {
			gradeIndex = 4;
			ui2d_grade.sprite2D = spr_grades[4];
			ui2d_gradeExplain.sprite2D = spr_gradeExplains[4];
			ui2d_pass.sprite2D = spr_fail;
			SetOx(1);
			
			PlayBGSound(1);
			
			break;
		}
			
		case "E" : {
			gradeIndex = 5;
			ui2d_grade.sprite2D = spr_grades[5];
			ui2d_gradeExplain.sprite2D = spr_gradeExplains[5];
			ui2d_pass.sprite2D = spr_fail;
			SetOx(1);
			
			PlayBGSound(1);
			
			break;
		}
			
		case "F" : {
			gradeIndex = 6;
			ui2d_grade.sprite2D = spr_grades[6];
			ui2d_gradeExplain.sprite2D = spr_gradeExplains[6];
			ui2d_pass.sprite2D = spr_fail;
			SetOx(0);
			
			PlayBGSound(1);
			
			break;
		}			
}
			
		// The marks and pass sprite are hidden after SetOx chose their images; DisplayOX and
		// ChangeGrade reveal them later.
		ui2d_oxs[0].enabled = false;
		ui2d_oxs[1].enabled = false;
		ui2d_oxs[2].enabled = false;
		ui2d_pass.enabled = false;
		
		// Each wait matches its tween's duration, so the result's bounce starts only after the
		// panel's two-second slide ends.
		LeanTween.moveLocalY(panel, -310.0f, 2.0f).setEase(LeanTweenType.easeOutQuint);
		yield return new WaitForSeconds(2.0f);
		
		LeanTween.moveLocalY(result, 375.0f, 1.0f).setEase(LeanTweenType.easeOutBounce);
		yield return new WaitForSeconds(1.0f);
		
		// These run concurrently: the marks appear at 0.7, 1.4 and 2.1 seconds, in step with the
		// roughly 2.1-second grade shuffle.
		StartCoroutine("DisplayOX");
		StartCoroutine("ChangeGrade");
		
		yield return new WaitForSeconds(2.0f);
	}//Start
	

	
	/// <summary>
	/// Every 0.05 seconds the grade image steps to the next sprite and wraps at the end of the
	/// array. Time grows by 0.05 per step, so after 42 or 43 steps (depending on float rounding) it
	/// exceeds 2.1, and the real grade, the explanation and the pass or fail sprite are shown.
	/// </summary>
	IEnumerator ChangeGrade() {
		bool isChange = true;
		ui2d_grade.enabled = true;
		float time = 0.0f;
		int i=0;
		while(isChange) {
			if(time > 2.1f) {
				Debug.Log ("break;");
				isChange = false;
				
				ui2d_pass.enabled = true;
				ui2d_gradeExplain.enabled = true;
				
				ui2d_grade.sprite2D = spr_grades[gradeIndex];
				
				StartCoroutine("NextStage");
				break;
			}
			
			if( i == spr_grades.Length) {
				i = 0;
			}
			ui2d_grade.sprite2D = spr_grades[i++];
			
			time += 0.05f;
			yield return new WaitForSeconds(0.05f);
		}
		// Set only after the loop ends, so early exit by touch becomes possible at the same moment
		// NextStage's two-second timer starts.
		isAnimation = true;
		
		yield return null;
	}
	
	IEnumerator DisplayOX() {
		
		yield return new WaitForSeconds(0.7f);
		ui2d_oxs[0].enabled = true;
		
		yield return new WaitForSeconds(0.7f);
		ui2d_oxs[1].enabled = true;
		
		yield return new WaitForSeconds(0.7f);
		ui2d_oxs[2].enabled = true;
	}

	/// <summary>
	/// Picks the scene by game mode; Update can load the same scene earlier.
	/// </summary>
	IEnumerator NextStage() {
		yield return new WaitForSeconds(2.0f);
		int mode = Singleton<UserDataManager>.Instance.GetGameMode();
		if ( mode == (int)Constants.GameMode.STROY_MODE ) {
			Application.LoadLevel("StroyMode");
		}
		else {
			Application.LoadLevel("FreeMode");
		}
	}
	
	void Update () {
		// A touch counts only when the first touch ends, and only once isAnimation is set.
		if (Input.touchCount > 0)
		{
			if (Input.GetTouch (0).phase == TouchPhase.Ended && isAnimation) { 
				int mode = Singleton<UserDataManager>.Instance.GetGameMode();
				if ( mode == (int)Constants.GameMode.STROY_MODE ) {
					Application.LoadLevel("StroyMode");
				}
				else {
					Application.LoadLevel("FreeMode");
				}
			}
		}
		
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) && isAnimation){
			int mode = Singleton<UserDataManager>.Instance.GetGameMode();
			if ( mode == (int)Constants.GameMode.STROY_MODE ) {
				Application.LoadLevel("StroyMode");
			}
			else {
				Application.LoadLevel("FreeMode");
			}
		}
	}
	
	
	/// <summary>
	/// Blinks both lights on and off every 0.4 seconds and has no exit; it stops only when Unity
	/// stops this object's coroutines.
	/// </summary>
	IEnumerator IEnum_aniLight()
	{
		while(true) {
			spr_lightL.enabled = true;
			spr_lightR.enabled = true;
			yield return new WaitForSeconds(0.4f);
			spr_lightL.enabled = false;
			spr_lightR.enabled = false;
			yield return new WaitForSeconds(0.4f);
		}
		
		
		
	}
	

	/// <summary>
	/// randomInt picks one index from 0 to 2: with one O it is the only O, and with two O's it is
	/// the only X, so oCount 2 with randomInt 1 gives O, X, O. Counts outside 0 to 3 leave the
	/// sprites unchanged.
	/// </summary>
	void SetOx(int oCount) {
		int randomInt = Random.Range(0, 3);
		
		if(oCount == 0) {
			for(int i=0; i<3; i++) {
				ui2d_oxs[i].sprite2D = spr_x;
			}
			
		} else if(oCount == 1) {
			for(int i=0; i<3; i++) {
				if(i == randomInt) {
					ui2d_oxs[i].sprite2D = spr_o;
				} else {
					ui2d_oxs[i].sprite2D = spr_x;
				}
			}
		} else if(oCount == 2) {
			for(int i=0; i<3; i++) {
				if(i == randomInt) {
					ui2d_oxs[i].sprite2D = spr_x;
				} else {
					ui2d_oxs[i].sprite2D = spr_o;
				}
			}
		} else if(oCount == 3) {
			for(int i=0; i<3; i++) {
				ui2d_oxs[i].sprite2D = spr_o;
			}
		}
	}

	/// <summary>
	/// Index 0 is used for passing grades and 1 for failing ones, so AudioDatas needs at least two
	/// entries.
	/// </summary>
	private void PlayBGSound( int index ){
		sceneAudioController.MainBgPlayLoop( sceneAudioController.AudioDatas[index].clip );
	}

	
}
