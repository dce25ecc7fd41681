/*
 * Runs the result screen: on start it builds a pool of five particle objects, starts the looping
 * background clip and tweens the curtain and four result rows in. The ChangeScore coroutine then
 * spins the labels through random numbers of growing length for about a second before showing the
 * real time and score from UserDataManager, saving the stage best through SetGameGrade and
 * starting the Particles loop and the NextStage timer. MakeTimeBonus and ChangeScore share the
 * total field, and isAnimation stays false until the count-up ends, so Update ignores touch and
 * Escape until then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ResultSceneManager : MonoBehaviour
{
	public UISceneAudioController sceneAudioController;
	public GameObject particle;
	public GameObject particlePanel;
	public UISprite gameResultType;
	public UISprite curtain;
	public UISprite gameCharacter;
	public UILabel gameResultLabel;
	public UILabel scoreLabel;
	public UILabel bonusResultLabel;
	public UILabel totalScoreLabel;
	public GameObject gameResult;
	public GameObject score;
	public GameObject bonusResult;
	public GameObject totalScore;

	/// <summary>
	/// Values index sceneAudioController.AudioDatas directly (BG 0, SCORE 1), so the controller's
	/// clip list must keep that order.
	/// </summary>
	private enum RESULTSOUND
	{
		BG,
		SCORE
	} 

	/// <summary>
	/// Value behind the total label; ChangeScore overwrites it with random values while rolling,
	/// then sets it to gameScore times 12300, and MakeTimeBonus adds the bonus on top.
	/// </summary>
	private int total;
	private int gameType;
	/// <summary>
	/// Becomes true only after ChangeScore's count-up loop exits; Update checks it so touches and
	/// Escape do nothing while the numbers are still rolling.
	/// </summary>
	private bool isAnimation;
	/// <summary>
	/// Filled with five entries in Start; Particles addresses them by index 0 to 4, so the pool
	/// must hold at least five.
	/// </summary>
	private List<GameObject> particles = new List<GameObject>();

	/// <summary>
	/// Endless burst cycle: each of the five pooled effects in turn is moved to a random spot in
	/// its own region, activated, played for 0.1 s (0.2 s for the second), then stopped before the
	/// next fires. It never exits by itself, so it runs until StopCoroutine in Update or a scene
	/// load; one full cycle takes about 0.6 s.
	/// </summary>
	IEnumerator Particles(){
		while (true) {
			particles [0].transform.localPosition = new Vector3 (UnityEngine.Random.Range (-100f, -200f), UnityEngine.Random.Range (-150f, 150f), 0);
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
			particles [3].transform.localPosition = new Vector3 (UnityEngine.Random.Range (150f, 280f), UnityEngine.Random.Range (-150f, 150f), 0);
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

	void Start ()
	{
		// Forces a 720 by 1280 full-screen resolution before any UI is built.
		Screen.SetResolution (720, 1280, true);

		// Creates five inactive copies of the particle prefab under particlePanel, at unit scale
		// and the world origin, so Particles only has to position and enable them during playback.
		for (int i = 0; i<5; i++) {
			var go = NGUITools.AddChild(particlePanel, particle);
			go.transform.parent = particlePanel.transform;
			go.transform.localScale = new Vector3(1,1,1);
			go.transform.position = new Vector3(0,0,0);
			go.SetActive(false);
			Debug.Log (go.name);
			particles.Add(go);
		}

		// Background loop starts first; SetResultData then starts the tweens and the ChangeScore
		// coroutine, which drives the rest of this screen.
		PlayBGSound ((int)RESULTSOUND.BG);
		SetResultData ();
		MakeTimeBonus ();
	}

	void Update ()
	{
		// Only the end of the first touch counts; once isAnimation is set, the particle loop is
		// stopped and the result scene is loaded.
		if (Input.touchCount > 0) {
			if (Input.GetTouch (0).phase == TouchPhase.Ended) {
				if (isAnimation) {
					StopCoroutine("Particles");
					Application.LoadLevel ("result");
				}
			}
		}

		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				if (isAnimation) {
					// Android back key leaves to the story or free mode scene according to
					// UserDataManager's game mode, again only after the count-up has finished.
					int gameMode = Singleton<UserDataManager>.Instance.GetGameMode ();
					if (gameMode == Constants.GAME_STORY_MODE) {
						Application.LoadLevel ("StroyMode");
					} else {
						Application.LoadLevel ("FreeMode");
					}
				}
			}
		}
	}
	
	void SetResultData(){
		//게임타입에 따라 타이틀을 셋팅한다.
		gameType = Singleton<UserDataManager>.Instance.gameType;
		// Time mode shows the seconds title sprite; every other game type gets the points title.
		if (gameType == Constants.TIME_GAME_MODE) {
			gameResultType.spriteName = "score_sec_text";
		} else {
			gameResultType.spriteName = "score_point_text";
		}
		//UI Setting Animation
		LeanTween.move(curtain.gameObject, new Vector3(0, 0.785f, 0), 0.5f).setEase(LeanTweenType.easeOutBounce);
		// Curtain slides in over 0.5 s and the four result rows scale to full size over 1 s with a
		// bounce; ChangeScore waits the same one second before rolling the numbers.
		LeanTween.scale(gameResult, new Vector3(1, 1, 1), 1f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.scale(score, new Vector3(1, 1, 1), 1f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.scale(bonusResult, new Vector3(1, 1, 1), 1f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.scale(totalScore, new Vector3(1, 1, 1), 1f).setEase(LeanTweenType.easeOutBounce);
		StartCoroutine("ChangeScore");
	}

	IEnumerator ChangeScore(){
		yield return new WaitForSeconds (1f);
		//사운드를 재생한다. 
		PlaySound ((int)RESULTSOUND.SCORE);
		bool isChange = true;
		float time = 0;

		// Each rolling counter keeps a lower bound and an upper bound held as a string of nines,
		// so one digit can be appended per tick and parsed back with Convert.ToInt32.
		int ranMin01 = 1;
		int ranMin02 = 1;
		int ranMin03 = 1;
		int ranMin04 = 1;
		string ranMax01 = "9";
		string ranMax02 = "9";
		string ranMax03 = "9";
		string ranMax04 = "9";
		int ran01 = 0;
		int ran02 = 0;
		int ran03 = 0;
		int ran04 = 0;

		while(isChange) { 
			// After about one second of 0.05 s ticks the real results replace the random ones, the
			// particle loop and NextStage timer start, and break leaves the loop so isAnimation is
			// set below.
			if(time > 1f){ 
				// Started by string name because Update stops it with StopCoroutine("Particles"),
				// which only matches coroutines started that way.
				StartCoroutine("Particles");
				Debug.Log("break;"); 
				isChange = false; 
				Debug.Log(gameType + " gameType");
				if(gameType == Constants.TIME_GAME_MODE){
					// Time mode shows seconds with two decimals and the point swapped for a comma,
					// e.g. 8.5 becomes "8.50" then "8,50" under a culture that uses a point; other
					// modes show gameTime unformatted.
					gameResultLabel.text = string.Format("{0:F2}", Singleton<UserDataManager>.Instance.gameTime).Replace(".",",");
				}else{
					gameResultLabel.text =  Singleton<UserDataManager>.Instance.gameTime + string.Empty;
				}
				// Score is scaled by 12300, then MakeTimeBonus on the next line adds the bonus to
				// total before the total label reads it. Example: gameScore 3 and gameTime 15 give
				// 36900, bonus 18450, total 55350, shown as 55,350 under an English culture.
				total = Singleton<UserDataManager>.Instance.gameScore*12300;
				scoreLabel.text = string.Format("{0:n0}",total);
				bonusResultLabel.text = string.Format("{0:n0}",MakeTimeBonus());
				totalScoreLabel.text = string.Format("{0:n0}",total);

				// Best values are recorded only once the final numbers are on screen.
				SetGameGrade();

				// Loads the result scene two seconds later unless a touch loads it first.
				StartCoroutine("NextStage");
				break; 
			}
 
			// While the lower bound is at most the threshold, one digit is added per tick: bounds
			// go 1/9, 10/99, 100/999 and so on until the lower bound passes 10000000, ending at
			// 100000000 to 999999999, which still fits in an int. The int Random.Range excludes
			// its upper bound.
			if(10000000 >= ranMin01){
				ranMax01 = ranMax01 + "9";
				ranMin01 = ranMin01*10;
				ran01 = UnityEngine.Random.Range(ranMin01, System.Convert.ToInt32(ranMax01));
			}else{
				ran01 = UnityEngine.Random.Range(ranMin01, System.Convert.ToInt32(ranMax01));
			}
			
			// Same growth with threshold 1000, so this counter stops at five digits (10000 to
			// 99999).
			if(1000 >= ranMin02){
				ranMax02 = ranMax02 + "9"; 
				ranMin02 = ranMin02*10;
				ran02 = UnityEngine.Random.Range(ranMin02, System.Convert.ToInt32(ranMax02));
			}else{
				ran02 = UnityEngine.Random.Range(ranMin02, System.Convert.ToInt32(ranMax02));
			}

			// Threshold 10 caps this counter at three digits (100 to 999).
			if(10 >= ranMin03){
				ranMax03 = ranMax03 + "9";
				ranMin03 = ranMin03*10;
				ran03 = UnityEngine.Random.Range(ranMin03, System.Convert.ToInt32(ranMax03));
			}else{
				ran03 = UnityEngine.Random.Range(ranMin03, System.Convert.ToInt32(ranMax03));
			}

			// Threshold 100000 caps this counter at seven digits (1000000 to 9999999).
			if(100000 >= ranMin04){
				ranMax04 = ranMax04 + "9";
				ranMin04 = ranMin04*10;
				ran04 = UnityEngine.Random.Range(ranMin04, System.Convert.ToInt32(ranMax04));
			}else{
				ran04 = UnityEngine.Random.Range(ranMin04, System.Convert.ToInt32(ranMax04));
			}
			// Each tick the labels show the current random values: three digits in the result
			// slot, nine in score and total, five in the bonus.
			gameResultLabel.text = ran03 + string.Empty;
			total = ran01;
			scoreLabel.text = string.Format("{0:n0}",total);
			bonusResultLabel.text = string.Format("{0:n0}",ran02 + string.Empty);
			totalScoreLabel.text = string.Format("{0:n0}",ran01 + string.Empty);
			// time grows by 0.05 per tick alongside the 0.05 s wait, so the roll lasts about
			// twenty ticks.
			time += 0.05f;
			yield return new WaitForSeconds(0.05f); 
		}
    
		// Reached after the break above, so touch and Escape become active only once the final
		// numbers are shown.
		isAnimation = true;
		yield return null;

	}

	/// <summary>
	/// Waits two seconds after the final results, then loads the result scene.
	/// </summary>
	IEnumerator NextStage(){
		yield return new WaitForSeconds (2);
		Application.LoadLevel ("result");
	}
    
	//타임 보너스 계산
	int MakeTimeBonus(){
		int limitTime = 30; 
		float limitBonusTime = limitTime - Singleton<UserDataManager>.Instance.gameTime;
		// limitBonusTime is 30 minus gameTime, so limitTime - limitBonusTime equals gameTime and
		// the bonus is floor(sqrt(gameTime * 15)) * 1230. Example: gameTime 15 gives sqrt(225) =
		// 15, so 18450 is added to total and returned.
		int convertBonusTime = ((int)Mathf.Sqrt ((limitTime - limitBonusTime) * 15));
		total += convertBonusTime * 1230;
		return convertBonusTime * 1230;
	}

	/// <summary>
	/// Plays a one-shot effect chosen by RESULTSOUND index into the controller's AudioDatas list.
	/// </summary>
	void PlaySound(int index){
		sceneAudioController.PlayOneShot (sceneAudioController.AudioDatas[index].clip);
	}

	/// <summary>
	/// Loops the chosen clip on the controller's main background channel.
	/// </summary>
	void PlayBGSound(int index){
		sceneAudioController.MainBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}
	
	void PlayBGStop(){
		sceneAudioController.MainBgStop();
	}

	/// <summary>
	/// Keeps a per-stage best in PlayerPrefs through UserDataManager, under keys GAME_GRADE_01 to
	/// GAME_GRADE_10 for currentStage 1 to 10; any other stage writes nothing.
	/// </summary>
	void SetGameGrade(){
		Debug.Log ("currentStage" + Singleton<UserDataManager>.Instance.currentStage);
		//currentStage에 따라 gameGrade 조건을 다르게 설정한다.
		switch(Singleton<UserDataManager>.Instance.currentStage){
		case 1:
			// Every stage except 8 follows one rule: a stored value below 1 is replaced by
			// gameScore, otherwise gameScore is saved only when strictly higher. Example: stored
			// 40 with score 35 keeps 40; score 52 overwrites it.
			int gameGrade01 = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_01);
			if(gameGrade01 <1){
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_01, Singleton<UserDataManager>.Instance.gameScore );
			}else{
				if(gameGrade01 < Singleton<UserDataManager>.Instance.gameScore){
					Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_01, Singleton<UserDataManager>.Instance.gameScore );
				}
			}
			break;
		case 2:
			int gameGrade02 = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_02);
			if(gameGrade02 <1){
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_02, Singleton<UserDataManager>.Instance.gameScore );
			}else{
				if(gameGrade02 < Singleton<UserDataManager>.Instance.gameScore){
					Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_02, Singleton<UserDataManager>.Instance.gameScore );
				}
			}
			break;
		case 3:
			int gameGrade03 = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_03);
			if(gameGrade03 <1){
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_03, Singleton<UserDataManager>.Instance.gameScore );
			}else{
				if(gameGrade03 < Singleton<UserDataManager>.Instance.gameScore){
					Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_03, Singleton<UserDataManager>.Instance.gameScore );
				}
			}
			break;
		case 4:
			int gameGrade04 = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_04);
			if(gameGrade04 <1){
				Debug.Log(Singleton<UserDataManager>.Instance.gameScore + "gameScore4");
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_04, Singleton<UserDataManager>.Instance.gameScore );
			}else{
				if(gameGrade04 < Singleton<UserDataManager>.Instance.gameScore){
					Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_04, Singleton<UserDataManager>.Instance.gameScore );
				}
			}
			break;
		case 5:
			int gameGrade05 = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_05);
			if(gameGrade05 <1){
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_05, Singleton<UserDataManager>.Instance.gameScore );
			}else{
				if(gameGrade05 < Singleton<UserDataManager>.Instance.gameScore){
					Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_05, Singleton<UserDataManager>.Instance.gameScore );
				}
			}
			break;
		case 6:
			int gameGrade06 = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_06);
			if(gameGrade06 <1){
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_06, Singleton<UserDataManager>.Instance.gameScore );
			}else{
				if(gameGrade06 < Singleton<UserDataManager>.Instance.gameScore){
					Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_06, Singleton<UserDataManager>.Instance.gameScore );
				}
			}
			break;
		case 7:
			int gameGrade07 = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_07);
			if(gameGrade07 <1){
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_07, Singleton<UserDataManager>.Instance.gameScore );
			}else{
				if(gameGrade07 < Singleton<UserDataManager>.Instance.gameScore){
					Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_07, Singleton<UserDataManager>.Instance.gameScore );
				}
			}
			break;
		case 8:
			int gameGrade08 = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_08);
			// Stage 8 stores gameTime truncated to int instead of the score. Example: stored 12
			// and gameTime 9.7 give 9, which is smaller, so 9 is saved.
			if(gameGrade08 < 1){
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_08, (int)Singleton<UserDataManager>.Instance.gameTime );
			}else{
				// Fewer seconds is better, so the smaller time is kept; a stored 1 means never played.
				if(gameGrade08 == 1 || gameGrade08 > (int)Singleton<UserDataManager>.Instance.gameTime){
					Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_08, (int)Singleton<UserDataManager>.Instance.gameTime );
				}
			}
			
			
			break;
		case 9:
			int gameGrade09 = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_09);
			if(gameGrade09 <1){
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_09, Singleton<UserDataManager>.Instance.gameScore );
			}else{
				if(gameGrade09 < Singleton<UserDataManager>.Instance.gameScore){
					Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_09, Singleton<UserDataManager>.Instance.gameScore );
				}
			}
			break;
		case 10:
			int gameGrade10 = Singleton<UserDataManager>.Instance.GetIntFromPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_10);
			if(gameGrade10 <1){
				Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_10, Singleton<UserDataManager>.Instance.gameScore );
			}else{
				if(gameGrade10 < Singleton<UserDataManager>.Instance.gameScore){
					Singleton<UserDataManager>.Instance.SetIntAtPlayerPrefs(Constants.PlayerPrefKeys.GAME_GRADE_10, Singleton<UserDataManager>.Instance.gameScore );
				}
			}
			break;
		}
	}
}
