/*
 * Runs a lane-tapping roach game. After a short intro it spawns roaches either from the top of one
 * of three lanes or from the sides. A tap on a lane briefly enables that lane's beam collider, and
 * roaches hit by it are queued in dieRoaches and killed one at a time by a separate coroutine.
 * Each kill adds score and combo, and at 20 combo spawning stops while a fever phase drops a burst
 * of 20 slow roaches. Roach shares isChekerOccupied, ins_roaches and dieRoaches with this class
 * and calls GameOver when it leaves the screen, which grades the score, stores it and loads the
 * result scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CatchRoachGameManager : MonoBehaviour {
	public GameObject p_kingRoach;
	public GameObject p_roach;
	public List<GameObject> ins_roaches;
	public float roachSpeed;
	/// <summary>
	/// One flag per top lane, indexed 0 to 2, set by Roach while it touches the matching checker
	/// object; spawning waits until the chosen lane is clear.
	/// </summary>
	public bool[] isChekerOccupied;
	/// <summary>
	/// Beam colliders in button order; the three lane buttons use indices 0 to 2.
	/// </summary>
	public Collider[] beams;
	public float score;
	public int combo;
	public GameUiManager ui;



	/// <summary>
	/// False during the fever burst, so those kills neither raise the combo nor refresh the combo
	/// display.
	/// </summary>
	private bool canAddCombo = true;

	/// <summary>
	/// Thresholds in descending grade order, S at index 0 through E at index 5; GetGrade reads six
	/// entries, and a score below all of them is F.
	/// </summary>
	public float[] gradeMinScores;
	public string gradeString;

	/// <summary>
	/// Roaches waiting to be killed, filled by beam collisions, by the combo trigger and by fever,
	/// and drained only by IEnum_killRoaches; it is null until GameStart creates it.
	/// </summary>
	public Queue<Roach> dieRoaches;

	private bool isFever = false;

    public UISceneAudioController sceneAudioController;
    // audio constant
    enum CATCHROACHSOUND { BUTTON, FINISH, ANSWER, WRONG_ANSWER, DIE, HIT, BG, FEVER, FINISHBG, FINISH_SUCCESS, FINISH_FAIL };


	public float spawnDelay = 3f;
	public int maxRoachCountInScreen = 2;

	/// <summary>
	/// While true, IEnum_killRoaches stops draining the queue, so the fever roaches keep falling
	/// into view before they die.
	/// </summary>
	private bool isOnFever2 = false;

	private bool isGameOver = false;

	public GameObject roach_finish;


    void Update()
    {
        #region [Android BackKey입력시 이전 화면으로 전환]
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                int gameMode = Singleton<UserDataManager>.Instance.GetGameMode();
                if (gameMode == Constants.GAME_STORY_MODE)
                { //스토리형
					Application.LoadLevel("StroyMode");
                }
                else
                { //2번(자유형)	
					Application.LoadLevel("FreeMode");
                }
                return;
            }
        }
        #endregion
    }


	void Awake(){
		ui = GetComponent<GameUiManager>();
	}

	void Start () {
		// An enum's hash code equals its underlying int, so this value is the index into
		// AudioDatas.
		PlayBGSound(CATCHROACHSOUND.BG.GetHashCode());
		StartCoroutine("GameStart");
	}
	

	IEnumerator GameStart(){
		yield return new WaitForSeconds(.5f);
		ui.UpdateGameStart("GAME START");
		yield return new WaitForSeconds(1f);
		// The fever handler and the queue are set up after the start message, so taps and spawning
		// begin together.
		UIEventListener.Get(ui.feverBtn.gameObject).onClick += OnFeverButtonPressed;
		dieRoaches = new Queue<Roach>();
		StartCoroutine("IEnum_makeRoach");
		StartCoroutine("IEnum_killRoaches");
	}

	IEnumerator IEnum_makeRoach(){
		int rand = 0;

		while(true){
			
			// 수를 넘으면 잠깐 멈춘다
			while(ins_roaches.Count >= maxRoachCountInScreen) yield return null;


			// 로칭띠 확률 80 20
			if(Random.Range(0f,100f)<80f){ // Normal Roach

				// 우헤헤 리스폰 하면서 체커에 겹치는거 있으면 다음거 받기
				while(dieRoaches.Count>0) yield return null; // 죽는넘 있으면 멈추기
				while(true){
					// The int overload of Random.Range excludes its max, so rand is 0, 1 or 2; the
					// loop retries every frame until it picks a free lane.
					rand = Random.Range(0,3);
					if(!isChekerOccupied[rand]){
						break;
					}
					yield return null;
				}

				GameObject go = null;
				if(Random.Range(0f,100f)<70f){
					go = Instantiate(p_roach) as GameObject;
				} else {
					go = Instantiate(p_kingRoach) as GameObject;					
				}
				// x = (rand - 1) * 2.4 puts lanes 0, 1 and 2 at -2.4, 0 and 2.4, at y 8 above the
				// screen; the 180° turn points transform.up downward.
				go.transform.position = new Vector3 (0+(rand-1)*2.4f, 8, 0);
				go.transform.rotation = Quaternion.Euler(0f, 0f, -180);
				go.GetComponent<Roach>().speed += roachSpeed;
				ins_roaches.Add(go);

			} else { // Murder Roach

				GameObject go = null;
				if(Random.Range(0f,100f)<70f){
					go = Instantiate(p_roach) as GameObject;
				} else {
					go = Instantiate(p_kingRoach) as GameObject;					
				}
				
				if(Random.Range(0f,100f)<50f){
					// A -90° z rotation points transform.up to +x, so a roach spawned at x = -5
					// walks right, and +90° at x = 5 walks left.
					go.transform.position = new Vector3 (-5, Random.Range(-3f, 5.5f), 0);
					go.transform.rotation = Quaternion.Euler(0f, 0f, -90f);
				} else {
					go.transform.position = new Vector3 (5, Random.Range(-3f, 5.5f), 0);
					go.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
				}
				

				go.GetComponent<Roach>().speed += roachSpeed;
				// Side roaches move at 80% of the boosted speed: a prefab speed of 2 plus
				// roachSpeed 3 gives 5, then 4.
				go.GetComponent<Roach>().speed *= .8f;
				
				ins_roaches.Add(go);
			}
			print("spawn..");

			// 속도를 올린다 스폰딜레이 줄인다
			if(roachSpeed<20f){
				// The increment scales with one frame's delta, not the wait, so each spawn adds
				// about 0.25 at 60 fps, and growth stops once roachSpeed reaches 20.
				roachSpeed += Time.deltaTime * 15f;				
			}
			if(spawnDelay>.5f){
				// Likewise about 0.05 less per spawn at 60 fps until 0.5; the next wait is random
				// between 0.3 and spawnDelay.
				spawnDelay -= Time.deltaTime * 3f;
			}

			// 딜레이
			yield return new WaitForSeconds(Random.Range(0.3f, spawnDelay));
		}
	}

	IEnumerator IEnum_killRoaches(){
		while(true){
			if(isOnFever2){ // 피버2일땐 위치가 오버랩되도 잠시 키지 않음
				
			} else {
				if(dieRoaches.Count>0){
					Roach roach = dieRoaches.Dequeue();
					// Die(true) calls AddCombo, so the twentieth kill can start fever from inside
					// this loop; the 0.1 s pause makes queued kills pop in sequence.
					roach.Die(true);

					yield return new WaitForSeconds(.1f);
				}				
			}
			yield return null;
		}
	}
	

	public void OnClick_btn1(){
        PlaySound(CATCHROACHSOUND.BUTTON.GetHashCode());
		if(!isFever){
			// Stopping by name works because it was started by name; this cancels a previous
			// beam's pending shut-off so the new beam gets its full window.
			StopCoroutine("IEnum_colliderSpot");
			StartCoroutine("IEnum_colliderSpot", beams[0]);
		}
	}
	public void OnClick_btn2(){
        PlaySound(CATCHROACHSOUND.BUTTON.GetHashCode());
		if(!isFever){
			StopCoroutine("IEnum_colliderSpot");
			StartCoroutine("IEnum_colliderSpot", beams[1]);
		}
	}
	public void OnClick_btn3(){
        PlaySound(CATCHROACHSOUND.BUTTON.GetHashCode());
		if(!isFever){
			StopCoroutine("IEnum_colliderSpot");
			StartCoroutine("IEnum_colliderSpot", beams[2]);
		}
	}

	/// <summary>
	/// The beam collider is on for about one frame, long enough for Roach.OnCollisionEnter to
	/// register a hit. A tap on another lane stops this routine by name, so the last one started
	/// turns every beam off.
	/// </summary>
	IEnumerator IEnum_colliderSpot(Collider col){
		col.enabled = true;
		yield return new WaitForSeconds(.03f);
		foreach(Collider beam in beams) beam.enabled = false;
	}

	public void AddScore(float score)
    {
		this.score += score;
		ui.UpdateScore(this.score);
	}


	public void AddCombo(){
		if(canAddCombo) combo++;
		if(combo>=20){
			// Spawning halts, and every roach still alive is queued for death so the screen clears
			// before the fever burst.
			StopCoroutine("IEnum_makeRoach");

			foreach(GameObject go in ins_roaches){
				if(go.GetComponent<Roach>().isAlive) dieRoaches.Enqueue(go.GetComponent<Roach>());
			}
			// Clearing the list resets the on-screen count that IEnum_makeRoach checks.
			ins_roaches.Clear();

			ui.PlayFeverBg();
			StartCoroutine("IEnum_fever2");
			isFever = true;
			combo = 0;
			ui.isFever = true;
		} else {
			if(canAddCombo) ui.UpdateCombo( combo );
		}
	}
	IEnumerator IEnum_fever2(){
        PlayBGStop();
        PlayFeverBGSound(CATCHROACHSOUND.FEVER.GetHashCode());

		while(dieRoaches.Count>0) yield return null;
		// Set only after the earlier queue drains; the 20 new roaches then pile up in dieRoaches
		// and are released 2.5 s later.
		isOnFever2 = true;
		canAddCombo = false;

		
		for(int i=0 ; i<20 ; i++){
			GameObject go = null;
			if(Random.Range(0f,100f)<70f){
				go = Instantiate(p_roach) as GameObject;
			} else {
				go = Instantiate(p_kingRoach) as GameObject;					
			}
			
			// x within -2 to 2 and y from 8 to 13, so the burst arrives staggered.
			go.transform.position = new Vector3 (Random.Range(-2f, 2f), 8 + Random.Range(0f, 5f), 0);
			go.transform.rotation = Quaternion.Euler(0f, 0f, -180);

			// 다시 속도 조절
			go.GetComponent<Roach>().speed = Random.Range(1f,2f);
			dieRoaches.Enqueue( go.GetComponent<Roach>() );
			yield return null;
		}

		// 거의 다나왔다면 안움직이기
		yield return new WaitForSeconds(2.5f);
		isOnFever2 = false;

		// 로치 다 사라질 때까지 대기
		while(dieRoaches.Count>0) yield return null;
		canAddCombo = true;
		ui.isFever = false;
		isFever = false;
		ui.StopFeverBg();
        PlayFeverBGStop();

        PlayBGSound(CATCHROACHSOUND.BG.GetHashCode());

		// 만들기
		yield return new WaitForSeconds(1);
		// Normal spawning restarts with roachSpeed and spawnDelay kept from before the fever.
		StartCoroutine("IEnum_makeRoach");
	}

	public void GameOver(){
		// Several roaches can leave the screen; StartCoroutine runs IEnum_gameOver up to its first
		// yield at once, so isGameOver is already set for later calls.
		if(isGameOver) return;
		// Ends spawning, killing and fever so nothing changes the score while grading.
		StopAllCoroutines();
		StartCoroutine("IEnum_gameOver");
	}

	IEnumerator IEnum_gameOver(){
		
		isGameOver = true;
		gradeString = GetGrade(score);
		print("Game Over - Score : "+score + " / Grade : " + gradeString);
		ui.UpdateMessage("Game Over");

		// S, A, B 이면 성공연출
		if(gradeString=="S" || gradeString=="A" || gradeString=="B"){ // 성공연출
			// 로치 튀어나온다
			roach_finish.SetActive(true);
			iTween.PunchScale(roach_finish, Vector3.one*.3f, 1);
			
			ui.PlayFeverBg();
			ui.ShowFeverBtn(3);
			yield return new WaitForSeconds(3f);
			
			// 로치 어딘가로 사라진다.
			LeanTween.value(roach_finish, t=>{
				SpriteRenderer sp = roach_finish.GetComponentInChildren<SpriteRenderer>();
				sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, t);
			}, 1, 0, .6f);
			// Five full turns, 1800°, during the same 0.6 s fade and shrink.
			LeanTween.rotateLocal(roach_finish, new Vector3(0f,0f,1)*360*5, .6f);
			LeanTween.scale(roach_finish, Vector3.one*.05f, .6f);
			yield return new WaitForSeconds(.6f);
		
		}
		
		// 유저데이터 저장		
		Singleton<UserDataManager>.Instance.gameScore = (int)score;
		Singleton<UserDataManager>.Instance.gameTime = -(int)score;
		Singleton<UserDataManager>.Instance.gameGrade = gradeString;
		
		ui.ShowGameOver();

		StartCoroutine("IEnum_toResult");
	}

	IEnumerator IEnum_toResult(){
		yield return new WaitForSeconds(1f);
		Application.LoadLevel("ResultScene");
	}

	/// <summary>
	/// Waits until the UI clears isFever, then after one second swaps back to the main music and
	/// restarts spawning.
	/// </summary>
	public IEnumerator IEnum_fever(){
        PlayBGStop();
        Singleton<UserDataManager>.Instance.Vibration();
        PlayFeverBGSound(CATCHROACHSOUND.FEVER.GetHashCode());
        // 피버 배경 재생, 버튼 타이머 시작
        yield return null;

        // 버튼을 누르면 점수가 계속 올라감
        while (ui.isFever)
        {
            yield return null;
        }

		// 1초 뒤 시작
		yield return new WaitForSeconds(1);
        
        PlayFeverBGStop();
        PlayBGSound(CATCHROACHSOUND.BG.GetHashCode());
        StartCoroutine("IEnum_makeRoach");
	}

	/// <summary>
	/// Each fever button press adds one point.
	/// </summary>
	void OnFeverButtonPressed(GameObject go){
        PlaySound(CATCHROACHSOUND.FINISH.GetHashCode());
		score += 1;

		ui.UpdateScore(score);
	}

	/// <summary>
	/// Checks from the highest threshold down and returns the first met: with thresholds 100 and 80
	/// at indices 0 and 1, a score of 85 gives A.
	/// </summary>
	public string GetGrade(float score){
		if(score >= gradeMinScores[0])		return "S";
		else if(score >= gradeMinScores[1])	return "A";
		else if(score >= gradeMinScores[2])	return "B";
		else if(score >= gradeMinScores[3])	return "C";
		else if(score >= gradeMinScores[4])	return "D";
		else if(score >= gradeMinScores[5])	return "E";
		else								return "F";
	}



	#region Play Sound
	/* Play Voice Sound */
	void PlaySound(int index)
	{
		// The index is a CATCHROACHSOUND value, so AudioDatas must be ordered to match that enum.
		sceneAudioController.PlayOneShot(sceneAudioController.AudioDatas[index].clip);
	}

	// Play bgsound
	void PlayBGSound(int index)
	{
		sceneAudioController.MainBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}

	// Stop bgsound
	void PlayBGStop()
	{
		sceneAudioController.MainBgStop();
	}

	// Play fever bg
	void PlayFeverBGSound(int index)
	{
		sceneAudioController.FeverBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}

	// Stop fever bg
	void PlayFeverBGStop()
	{
		sceneAudioController.FeverBgStop();
	}

	// Play finish bgsound
	void PlayFinishBGSound(int index)
	{
		sceneAudioController.FinishBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}

	// Stop finish bgsound
	void PlayFinishBGStop()
	{
		sceneAudioController.FinishBgStop();
	}
	#endregion // Play Sound                                                    
}
