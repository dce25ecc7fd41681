/*
 * Runs one round of the oden-skewering game. Start and Init build the background and particle
 * pool, then GameStart starts the idle Timer and the MakeStage loop, which drops count copies of
 * the oden with rising gravity. CheckAnswer judges each drop once from the left, right and middle
 * goal flags and updates combo, score, fever and effects, while CheckCombo banks an unfinished
 * combo after two seconds. After the last drop, finish and redayFinish play the finish intro, show
 * a blinking finish button and drop the finish oden. FinishButtonClick and the middle outcomes of
 * CheckAnswer lead into moveSelectScene, which stores score and grade on UserDataManager and loads
 * the result scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManagerOdang : MonoBehaviour
{
    /// <summary>
    /// GetGrade reads six thresholds in order, index 0 for S through index 5 for E, and returns the
    /// first grade reached, so lower indices should hold higher values.
    /// </summary>
    public float[] gradeMinScores;

    /// <summary>
    /// Points per hit, multiplied by the current combo into totalScore; totalScore is kept apart
    /// from scoreCount, which is what labelScore and the stored result show.
    /// </summary>
    public int itemScore = 100;

	public GameUiManager ui;
	
	public UISprite finishEffect;
	public UISprite finishText;
	public UISprite boardFinish;
	
	public UISprite push;
	/// <summary>
	/// Set by Timer once five idle seconds pass; PushEffect keeps looping while it is true.
	/// </summary>
	private bool isQuiescence = false;
	/// <summary>
	/// Seconds since the last input. Timer adds deltaTime each frame, and the click handlers and
	/// moveSelectScene set it back to 0.
	/// </summary>
	private float QuiescenceTime = 0;
	/// <summary>
	/// Set by GameStart. Timer runs only while it is true, and the red and blue buttons act only
	/// while it is true.
	/// </summary>
	private bool isTimer = false;
	
	public GameObject particle;
	public GameObject particlePanel;
	/// <summary>
	/// Init fills this with exactly five instances, and Particles indexes 0 to 4 directly.
	/// </summary>
	private List<GameObject> particles = new List<GameObject>();
	
    public UISceneAudioController sceneAudioController;
	
	public GameObject panel;
	GameObject bg;
	public GameObject bgPrefab;
	
	SpriteRenderer barRight;
	SpriteRenderer barLeft;
	SpriteRenderer effectStar;
	SpriteRenderer star;
	
	SpriteRenderer scoreBG;
	
	SpriteRenderer leftHeart;
	SpriteRenderer rightHeart;
	
	SpriteRenderer cracker_mountain;
	
	/// <summary>
	/// While true, feverAnimation keeps cycling; FinishButtonClick sets it false, which ends that
	/// loop on its next pass.
	/// </summary>
	private bool isFever = true;
	/// <summary>
	/// True during a fever, when hits earn feverScore times the points and stop counting toward
	/// feverCount; FeverEnd and FinishButtonClick clear it.
	/// </summary>
	private bool isFeverCheck = false;
	
	/// <summary>
	/// listStar holds two sprites, listBar four with index 3 as the resting bar, listEffectStar six
	/// animation frames.
	/// </summary>
	List <Sprite> listStar  = new List<Sprite>();
	List <Sprite> listBar   = new List<Sprite>();
	List <Sprite> listEffectStar   = new List<Sprite>();
	
	public GameObject finishButtonPrefab;
	private GameObject finishObj;
	/// <summary>
	/// Parts of the finish button, found by child name in MakeFinishButton and blinked by
	/// finishAnimation; any can stay null, hence the null checks there.
	/// </summary>
	UISprite finishBoader;
	UISprite finishLamp;
	UISprite finishLight;
	
	/// <summary>
	/// Moved in place by redayFinish, 250 local units down, rather than instantiated.
	/// </summary>
	public GameObject buttonPrefab;
	
	public Sprite bgSprite;
	public Sprite OkBgSprite;
	
	
    public GameObject gameObjectLeftFinger;
	public GameObject gameObjectRightFinger;
	public GameObject gameObjectMiddleFinger;
	public GameObject gameObjectOden;
	public GameObject gameObjectfinishOden;
		
    public UILabel labelScore;
	
    private bool isCombo = false;
	
	/// <summary>
	/// Outcome flags read by CheckAnswer; ResetStage clears rightGoal, leftGoal and middleGoal
	/// before each drop.
	/// </summary>
	public bool rightGoal = false;
	public bool leftGoal = false;
	public bool middleGoal = false;
	public bool middleNoGoal = false;
	
    /// <summary>
    /// Makes CheckAnswer judge at most once per drop; ResetStage clears it.
    /// </summary>
    private bool ischecked = false;
	
	/// <summary>
	/// Number of regular drops MakeStage makes; it also gates fever, which can only start while
	/// count is under 30.
	/// </summary>
	public int count = 5;
	
    private bool isPause = false;
	
	Animator leftAnimator;
	Animator rightAnimator;
	Animator middleAnimator;

	/// <summary>
	/// Seconds CheckCombo waits for the next judged drop before banking the combo.
	/// </summary>
	private float comboTime = 2f;
	
	private int totalScore = 0;
	private int scoreCount = 0;
	/// <summary>
	/// Hits counted outside fever; reaching exactly 8 starts a fever, and FeverEnd zeroes it.
	/// </summary>
	private int feverCount = 0;
	private int comboCount = 0;
	/// <summary>
	/// Multiplier on hit points during a fever.
	/// </summary>
	private int feverScore = 2;
	
	/// <summary>
	/// The oden currently in play, replaced each stage and destroyed before the finish sequence.
	/// </summary>
	private GameObject copyOden;
	
	/// <summary>
	/// With its default of true, the red and blue buttons do nothing until FinishButtonClick sets
	/// it false; while true it keeps finishAnimation blinking.
	/// </summary>
	public bool isFinish = true;
	
	void Awake(){
		// Takes the GameUiManager from this same GameObject, replacing anything assigned to the
		// public field.
		ui = GetComponent<GameUiManager>();
	}
	
	/// <summary>
	/// Loops until moveSelectScene stops it by name, which works because CheckAnswer starts it by
	/// name. Each pass fires the five pooled particles in turn at random local positions, one band
	/// per index, for 0.1 s each (0.2 s for the second), so a pass lasts 0.6 s.
	/// </summary>
	IEnumerator Particles()
	{
		while (true) 
		{
		particles[0].transform.localPosition = new Vector3(Random.Range(-100f,-200f),Random.Range(50,150f),0);
		particles[0].SetActive(true);
    	particles[0].GetComponent<ParticleSystem> ().Play ();
		yield return new WaitForSeconds(0.1f);
		particles[0].GetComponent<ParticleSystem> ().Stop ();
		
		particles[1].transform.localPosition = new Vector3(Random.Range(-100f,-200f),Random.Range(-80f,-180f),0);
		particles[1].SetActive(true);
    	particles[1].GetComponent<ParticleSystem> ().Play ();
		yield return new WaitForSeconds(0.2f);
		particles[1].GetComponent<ParticleSystem> ().Stop ();
		
		particles[2].transform.localPosition = new Vector3(Random.Range(100f,200f),Random.Range(-70f,-180f),0);
		particles[2].SetActive(true);
    	particles[2].GetComponent<ParticleSystem> ().Play ();
		yield return new WaitForSeconds(0.1f);
		particles[2].GetComponent<ParticleSystem> ().Stop ();
		
		particles[3].transform.localPosition = new Vector3(Random.Range(150f,280f),Random.Range(50,150f),0);
		particles[3].SetActive(true);
    	particles[3].GetComponent<ParticleSystem> ().Play ();
		yield return new WaitForSeconds(0.1f);
		particles[3].GetComponent<ParticleSystem> ().Stop ();
		
		particles[4].transform.localPosition = new Vector3(Random.Range(50f,150f),Random.Range(-70f,-180f),0);
		particles[4].SetActive(true);
    	particles[4].GetComponent<ParticleSystem> ().Play ();
		yield return new WaitForSeconds(0.1f);
		particles[4].GetComponent<ParticleSystem> ().Stop ();
		}
	}

	void Start ()
	{
		PlayBGSound((int)ODANGSOUND.BG);
		
		// Requests 720x1280 fullscreen before the round starts.
		Screen.SetResolution(720,1280, true);
		
		// Init must run before any coroutine that touches the looked-up renderers and animators;
		// it starts GameStart itself.
		Init();
		
	}
	
	/// <summary>
	/// After 0.5 s shows the start message; one second later it enables input and starts the idle
	/// Timer, by name, and the drop loop.
	/// </summary>
	IEnumerator GameStart()
	{
		yield return new WaitForSeconds(0.5f);
		ui.UpdateGameStart("GAME START");
		yield return new WaitForSeconds(1.0f);
		isTimer = true;
		StartCoroutine("Timer");
		StartCoroutine (MakeStage());
	}
	
    /// <summary>
    /// The Android back key leaves the round for the menu scene matching the current game mode; no
    /// score is stored on this path.
    /// </summary>
    void Update()
	{
		// 안드로이드 용
		if (Application.platform == RuntimePlatform.Android)
		{
			// 뒤로가기 키눌림
			if (Input.GetKeyDown (KeyCode.Escape))
			{
				int gameMode = Singleton<UserDataManager>.Instance.GetGameMode();
				if (gameMode == Constants.GAME_STORY_MODE)
				{
					Application.LoadLevel("StroyMode");
				}
				else
				{
					Application.LoadLevel("FreeMode");
				}
			}
		}
	}
	
	/// <summary>
	/// Resets the idle time, plays sounds and the left finger action, which PauseAnimator freezes
	/// 0.1 s later until ResetStage restores speed 1.
	/// </summary>
	void RedButtonClick()
	{
		if(isFinish == false && isTimer == true)
		{
			QuiescenceTime = 0;
			PlaySound((int)ODANGSOUND.FINGER);
			PlaySound((int)ODANGSOUND.BUTTON);
			leftAnimator.Play("LeftOdenAction");
			StartCoroutine (PauseAnimator(leftAnimator));
		}
	}
	
	/// <summary>
	/// Counts only as activity for the idle prompt; no finger moves.
	/// </summary>
	void YellowButtonClick()
	{
		QuiescenceTime = 0;
	}
	
	/// <summary>
	/// Same as RedButtonClick, for the right finger.
	/// </summary>
	void BlueButtonClick()
	{
		if(isFinish == false && isTimer == true)
		{
			QuiescenceTime = 0;
			PlaySound((int)ODANGSOUND.FINGER);
			PlaySound((int)ODANGSOUND.BUTTON);
			rightAnimator.Play("RightOdenAction");
			StartCoroutine (PauseAnimator(rightAnimator));
		}
	}
	
	/// <summary>
	/// MakeFinishButton wires this as the finish button's handler. Clearing isFinish ends the blink
	/// loop and enables the side buttons, and clearing isFever ends the fever loop. If the finish
	/// oden is judged within the 4.5 s wait, CheckAnswer stops the moveSelectScene started here and
	/// restarts it through gameFinish.
	/// </summary>
	void FinishButtonClick()
	{
		QuiescenceTime = 0;
		
		isFinish = false;
		
		
		isFever = false;
		
		isFeverCheck = false;
		
		
		PlaySound((int)ODANGSOUND.FINGER);
		DestroyObject(finishObj);
		middleAnimator.Play("MiddleOdenAction");
		
		StartCoroutine (PauseAnimator(middleAnimator));
		
		// redayFinish starts finishAnimation by name, so stopping it by name works.
		StopCoroutine("finishAnimation");
		StartCoroutine ("moveSelectScene");
		PlaySound((int)ODANGSOUND.FINSIH);
		}
	
	/// <summary>
	/// Waits 0.5 s, builds the finish button and swaps to the finish music, then toggles border
	/// sprite, lamp and light every 0.05 s (a 0.1 s cycle) until isFinish is false.
	/// </summary>
	IEnumerator finishAnimation()
	{
		yield return new WaitForSeconds (0.5f);
		MakeFinishButton();
		PlayBGStop();
		PlayFeverBGStop();
		PlayFinishBGSound((int)ODANGSOUND.FINISHBG);
		
		finishObj.SetActive(true);
		
		while(isFinish)
		{
			
			if (finishBoader!=null)
			{
				finishBoader.spriteName = "finish_guage02";
			}
			if (finishLamp!=null)
			{
				finishLamp.enabled = true;
			}
			if (finishLight!=null)
			{
				finishLight.enabled = true;
			}
			
			yield return new WaitForSeconds(0.05f);
			
			if (finishBoader!=null)
			{
				finishBoader.spriteName = "finish_guage01";
			}
			if (finishLamp!=null)
			{
				finishLamp.enabled = false;
			}
			if (finishLight!=null)
			{
				finishLight.enabled = false;
			}
			
			yield return new WaitForSeconds(0.05f);	
		}
		yield return null;
	}
	
	/// <summary>
	/// Adds the finish button under panel and wires it by child name: the "Button" child's
	/// UIButtonMessage sends FinishButtonClick to this object, and three other children are kept
	/// for blinking. A "Button" child without UIButtonMessage would make the assignment throw.
	/// </summary>
	void MakeFinishButton()
	{
		finishObj = NGUITools.AddChild(panel,finishButtonPrefab);
		finishObj.SetActive(true);
		finishObj.transform.localPosition = new Vector3(0,-400,100);
		finishObj.transform.localScale = new Vector3(0.8f,0.8f,1);
		UISprite[] objs = finishObj.GetComponentsInChildren<UISprite>();
		foreach (UISprite sp in objs)
		{
			if(sp.name == "Button")
			{
				UIButtonMessage message = sp.GetComponent<UIButtonMessage>();
				message.target = gameObject;
				message.functionName = "FinishButtonClick";
			}
			
			if(sp.name == "Border")
			{
	    		finishBoader = sp;
			}
			
			if(sp.name == "FinishLamp")
			{
	    		finishLamp = sp;
			}
			
			if(sp.name == "FeverLight")
			{
	    		finishLight = sp;
			}
		}
	}
    
    /// <summary>
    /// Stops CheckCombo so the combo survives into the next drop. Both side goals make a hit, one
    /// side alone fails and flings obj sideways, and middleGoal or middleNoGoal settle the finish
    /// oden; only one of these branches runs, checked in that order.
    /// </summary>
    public void CheckAnswer(GameObject obj)
    {
		
        if(!ischecked)
        {
            ischecked = true;
            StopCoroutine("CheckCombo");
            // With no goal at all, this fails and banks the combo. It sits outside the chain
            // below, so if middleNoGoal is set the finish-fail branch runs too.
            if(!rightGoal && !leftGoal && !middleGoal)
            {
				Singleton<UserDataManager>.Instance.Vibration();
				
				PlaySound((int)ODANGSOUND.FAIL);
				
				scoreCount += GetComboToScore(comboCount);
				comboCount = 0;
				
            }
			
            // Example: the third hit in a row outside fever with itemScore 100 adds 3 x 100 = 300
            // to totalScore; during fever with feverScore 2 it adds 600.
            if(rightGoal && leftGoal) //맞춤
            {
				iTween.ShakePosition (obj, iTween.Hash("x", 0.1f, "y", 0.1f ,"time",0.1f));
				PlaySound((int)ODANGSOUND.ANSWER);
				ui.UpdateCombo(++comboCount);
				
				// scoreCount rises by two per hit, here and again after the hearts.
				scoreCount ++;
				
				//점수 더함
				if(!isFeverCheck)
				{
					feverCount ++;
					totalScore += comboCount * itemScore;
				}
				else
				{
					totalScore += comboCount * itemScore * feverScore;
				}
				
				// Only the eighth hit outside fever triggers this, and feverCount is frozen during
				// fever and zeroed by FeverEnd, so each fever needs eight new hits.
				if(!isFeverCheck && feverCount == 8 && count < 30)
				{
					isFeverCheck = true;
					
					StartCoroutine("feverAnimation");
				}
				
				
				// The cracker pile climbs 0.1 world units per hit.
				cracker_mountain.transform.position = new Vector3(cracker_mountain.transform.position.x,cracker_mountain.transform.position.y + 0.1f,cracker_mountain.transform.position.z);
				iTween.ShakePosition (cracker_mountain.gameObject, iTween.Hash("x", 0.1f, "y", 0.1f,"time",0.1f));
				
				
				leftHeart.enabled = true;
				rightHeart.enabled = true;
				StartCoroutine("HeartScale");
				
				bg.GetComponent<SpriteRenderer>().sprite = OkBgSprite;
				
				scoreCount ++;
				// Freezes the skewered oden at a fixed spot on the stick.
				obj.rigidbody2D.isKinematic = true;
				obj.transform.position = new Vector3(0,-0.35f,0);
				labelScore.text = scoreCount+"";
				
            }
            else if(!rightGoal && leftGoal) // 오른쪽으로 떨어짐
            {
				Singleton<UserDataManager>.Instance.Vibration();
				scoreCount += GetComboToScore(comboCount);
				comboCount = 0;
				PlaySound((int)ODANGSOUND.FAIL);
				// Turns gravity off and flings the oden right at speed 10. Vertical speed is
				// random from -10 to 19, since the int overload of Random.Range excludes the
				// maximum.
				obj.rigidbody2D.gravityScale = 0;
				int randomVertical = Random.Range(-10, 20);
				obj.rigidbody2D.velocity = new Vector2(10, randomVertical);
            }
            else if(rightGoal && !leftGoal) // 왼쪽으로 떨어짐
            {
				scoreCount += GetComboToScore(comboCount);
				Singleton<UserDataManager>.Instance.Vibration();
				comboCount = 0;
				PlaySound((int)ODANGSOUND.FAIL);
				obj.rigidbody2D.gravityScale = 0;
				int randomVertical = Random.Range(-10, 20);
				// Mirror of the branch above, flung to the left.
				obj.rigidbody2D.velocity = new Vector2(-10, randomVertical);
            }
			else if(middleGoal)//마지막에 오뎅
            {
				// Banks the combo plus 5, then 1 more below, and starts the looping particles. It
				// swaps the pending moveSelectScene for gameFinish, which starts it again after
				// 1.2 s so the stored score includes this bonus.
				iTween.ShakePosition (obj, iTween.Hash("x", 0.1f, "y", 0.1f ,"time",0.1f)); //파티클
				StartCoroutine("Particles");
				
				ui.UpdateMessage("FINISH SUCCESS");
				scoreCount += GetComboToScore(comboCount);
				
				scoreCount +=5;
				PlaySound((int)ODANGSOUND.FINISH_SUCCESS);
				PlaySound((int)ODANGSOUND.ANSWER);
				StopCoroutine("moveSelectScene");
				
				// Rebuilds the same position, so the pile stays put on the finish.
				cracker_mountain.transform.position = new Vector3(cracker_mountain.transform.position.x,cracker_mountain.transform.position.y,cracker_mountain.transform.position.z);
				
				leftHeart.enabled = true;
				rightHeart.enabled = true;
				StartCoroutine("HeartScale");
								
				bg.GetComponent<SpriteRenderer>().sprite = OkBgSprite;
				
				scoreCount ++;
				obj.rigidbody2D.isKinematic = true;
				obj.transform.position = new Vector3(0,-0.9f,0);
				labelScore.text = scoreCount+"";
				StartCoroutine ("gameFinish");
            }
			else if(middleNoGoal)//마지막 안닿음
            {
				// No bonus, but the same hand-off to gameFinish.
				ui.UpdateMessage("FINISH FAIL");
				Singleton<UserDataManager>.Instance.Vibration();
				PlaySound((int)ODANGSOUND.FINISH_FAIL);
				PlaySound((int)ODANGSOUND.FAIL);
				
				StopCoroutine("moveSelectScene");
				
				StartCoroutine ("gameFinish");
            }
        }
    }
	
	/// <summary>
	/// Builds the round: background, Resources sprite lists, renderers found by child name,
	/// animators and five pooled particles, then GameStart. The hearts are used at once and the
	/// other renderers later, all without null checks.
	/// </summary>
	void Init()
	{
		bg = Instantiate(bgPrefab) as GameObject;
		bg.GetComponent<SpriteRenderer>().sprite = bgSprite;
		labelScore.text = "0";
		
		listStar.Add((Sprite)Resources.Load("images/2D_Images/common/star_01", typeof(Sprite)));
		listStar.Add((Sprite)Resources.Load("images/2D_Images/common/star_02", typeof(Sprite)));
		
		listBar.Add((Sprite)Resources.Load("images/2D_Images/common/guide_fever_01", typeof(Sprite)));
		listBar.Add((Sprite)Resources.Load("images/2D_Images/common/guide_fever_02", typeof(Sprite)));
		listBar.Add((Sprite)Resources.Load("images/2D_Images/common/guide_fever_03", typeof(Sprite)));
		listBar.Add((Sprite)Resources.Load("images/2D_Images/common/guide_normal", typeof(Sprite)));
		
		
		listEffectStar.Add((Sprite)Resources.Load("images/2D_Images/common/fever_01", typeof(Sprite)));
		listEffectStar.Add((Sprite)Resources.Load("images/2D_Images/common/fever_02", typeof(Sprite)));
		listEffectStar.Add((Sprite)Resources.Load("images/2D_Images/common/fever_03", typeof(Sprite)));
		listEffectStar.Add((Sprite)Resources.Load("images/2D_Images/common/fever_04", typeof(Sprite)));
		listEffectStar.Add((Sprite)Resources.Load("images/2D_Images/common/fever_05", typeof(Sprite)));
		listEffectStar.Add((Sprite)Resources.Load("images/2D_Images/common/fever_06", typeof(Sprite)));
		
		// The middle finger stays hidden until redayFinish swaps it in for the side fingers.
		gameObjectMiddleFinger.SetActive(false);
		
		SpriteRenderer[] objs = bg.GetComponentsInChildren<SpriteRenderer>();
		
		// Children match by exact name; a missing name leaves that field null.
		foreach (SpriteRenderer sr in objs)
		{				
			if(sr.name == "Fever_Left")
			{
	    		barLeft = sr;
			}
			else if(sr.name == "Fever_Right")
			{
	    		barRight = sr;
			}
			else if(sr.name == "fever_effect_Star")
			{
	    		effectStar = sr;
			}
			else if(sr.name == "Fever_Star")
			{
	    		star = sr;
			}
			else if(sr.name == "Left_heart")
			{
	    		leftHeart = sr;
			}
			else if(sr.name == "Right_heart")
			{
	    		rightHeart = sr;
			}
			else if(sr.name == "rolypoly_cracker_mountain")
			{
	    		cracker_mountain = sr;
			}			
			else if(sr.name == "Score_BG")
			{
	    		scoreBG = sr;
			}
		}
		
		leftHeart.enabled = false;
		rightHeart.enabled = false;
		
		leftAnimator = gameObjectLeftFinger.GetComponent<Animator>();
		rightAnimator = gameObjectRightFinger.GetComponent<Animator>();
		middleAnimator = gameObjectMiddleFinger.GetComponent<Animator>();

		// Exactly five, matching the indices Particles uses.
		for(int i = 0; i < 5; i++)
		{
		    GameObject obj = NGUITools.AddChild(particlePanel,particle);
			obj.transform.parent = particlePanel.transform;
			obj.transform.localScale = new Vector3(1,1,1);
			obj.transform.position = new Vector3(0,0,0);
			obj.SetActive(false);
			Debug.Log(obj.name);
			particles.Add(obj);
		}
		
		StartCoroutine ("GameStart");
	}

	/// <summary>
	/// Invoked 5 s after a fever starts and called directly by redayFinish. It returns music,
	/// sprites and counters to normal, and zeroing feverCount means the next fever needs eight new
	/// hits.
	/// </summary>
	void FeverEnd()
	{
		Debug.Log("end join");
		PlayFeverBGStop();
		PlayBGSound((int)ODANGSOUND.BG);
		
		isFeverCheck = false;
	
		StopCoroutine("feverAnimation");
		// listBar index 3 is the fourth bar sprite loaded in Init, the one shown outside fever.
		star.sprite = listStar[0];
		barLeft.sprite = listBar[3];
		barRight.sprite = listBar[3];
		effectStar.enabled = false;
		
		feverCount = 0;
		
	}
	
	/// <summary>
	/// Schedules FeverEnd for 5 s later and switches to fever music. It then cycles six frames 0.1
	/// s apart (0.6 s per pass) until FeverEnd stops it by name or isFever turns false.
	/// </summary>
	IEnumerator feverAnimation()
	{
		Debug.Log("join");
		Invoke("FeverEnd",5);
		PlayBGStop();
		PlayFeverBGSound((int)ODANGSOUND.FEVER);
		
		effectStar.enabled = true;
		float delayTime = 0.1f;
		while(isFever)
		{
			star.sprite = listStar[1];
			barLeft.sprite = listBar[0];
			barRight.sprite = listBar[0];
			effectStar.sprite = listEffectStar[0];
			yield return new WaitForSeconds (delayTime);
			
			star.sprite = listStar[0];
			barLeft.sprite = listBar[1];
			barRight.sprite = listBar[1];
			effectStar.sprite = listEffectStar[1];
			yield return new WaitForSeconds (delayTime);
			
			star.sprite = listStar[1];
			barLeft.sprite = listBar[2];
			barRight.sprite = listBar[2];
			effectStar.sprite = listEffectStar[2];
			yield return new WaitForSeconds (delayTime);
			
			star.sprite = listStar[0];
			barLeft.sprite = listBar[0];
			barRight.sprite = listBar[0];
			effectStar.sprite = listEffectStar[3];
			yield return new WaitForSeconds (delayTime);
			
			star.sprite = listStar[1];
			barLeft.sprite = listBar[1];
			barRight.sprite = listBar[1];
			effectStar.sprite = listEffectStar[4];
			yield return new WaitForSeconds (delayTime);
			
			star.sprite = listStar[0];
			barLeft.sprite = listBar[2];
			barRight.sprite = listBar[2];
			effectStar.sprite = listEffectStar[5];
			yield return new WaitForSeconds (delayTime);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Prepares a new drop: plain background, hearts hidden, judging flags cleared, colliders on,
	/// and animator speed back to 1 after PauseAnimator froze it.
	/// </summary>
	void ResetStage()
	{
		bg.GetComponent<SpriteRenderer>().sprite = bgSprite;
		leftHeart.enabled = false;
		rightHeart.enabled = false;
		ischecked = false;
		rightGoal = false;
		leftGoal = false;
		
		middleGoal = false;
		gameObjectMiddleFinger.collider2D.enabled = true;
		gameObjectLeftFinger.collider2D.enabled = true;
		gameObjectRightFinger.collider2D.enabled = true;
		leftAnimator.speed = 1;
		rightAnimator.speed = 1;
		middleAnimator.speed = 1;
	}
	
	/// <summary>
	/// Called once, after the last regular drop, to mark the finish phase.
	/// </summary>
	void finish()
	{
		isFinish = true;
		
		StartCoroutine("redayFinish");
	}
	
	
	/// <summary>
	/// Banks the leftover combo, hides the score and removes the last oden. It then slides the
	/// board, swaps the fingers, runs the banner tweens and starts finishAnimation and finishStage.
	/// </summary>
	IEnumerator redayFinish()
	{
		// FeverEnd runs even when no fever is active, to reset the sprites, restart normal music
		// and zero feverCount; the pending FeverEnd of a running fever is cancelled.
		CancelInvoke("FeverEnd");
		FeverEnd();
		scoreCount += GetComboToScore(comboCount);	//찌꺼기 점수 합침
		comboCount = 0;
		
		labelScore.enabled = false;
		scoreBG.enabled = false;
		DestroyObject(copyOden);
		yield return new WaitForSeconds (1);
		
		boardFinish.enabled = true;
		
		float itemPosOffY = 250;
		Vector3 endPos = new Vector3(buttonPrefab.transform.localPosition.x, buttonPrefab.transform.localPosition.y - itemPosOffY, 0);
		
		float time = 0;
		// The Lerp factor grows by deltaTime each frame, so once it reaches 1, about one second in
		// (60 frames at 60 fps), Lerp returns endPos and the loop ends. Unity's approximate
		// Vector3 comparison can end it sooner.
		while (endPos != buttonPrefab.transform.localPosition)
		{
			time += Time.deltaTime * 1f;
			buttonPrefab.transform.localPosition = Vector3.Lerp(buttonPrefab.transform.localPosition, endPos, time);
			yield return new WaitForEndOfFrame();
		}
		gameObjectMiddleFinger.SetActive(true);
		gameObjectLeftFinger.SetActive(false);
		gameObjectRightFinger.SetActive(false);
		
		// The effect slides in over 0.5 s, the text 0.2 s later, and both leave to x = -7 after
		// 1.2 s; the last tween ends at 1.7 s, inside the 1.8 s wait below.
		LeanTween.move(finishEffect.gameObject,new Vector3(0.0f,0.6f,0.0f),0.5f).setEase(LeanTweenType.easeInQuint);
		
		PlaySound((int)ODANGSOUND.FINISH_MOVE);
		LeanTween.move(finishText.gameObject,new Vector3(0.0f,0.6f,0.0f),0.5f).setEase(LeanTweenType.easeInQuint).setDelay(0.2f);
		
		LeanTween.move(finishEffect.gameObject,new Vector3(-7.0f,0.6f,0.0f),0.5f).setEase(LeanTweenType.easeInQuint).setDelay(1.2f);
		LeanTween.move(finishText.gameObject,new Vector3(-7.0f,0.6f,0.0f),0.5f).setEase(LeanTweenType.easeInQuint).setDelay(1.2f);
		
		yield return new WaitForSeconds(1.8f);
		StartCoroutine("finishAnimation");
		StartCoroutine("finishStage");
		
	}
	
	
	/// <summary>
	/// Runs count regular drops, each 2 s apart (1.5 s wait plus 0.5 s setup), then waits 1 s and
	/// calls finish.
	/// </summary>
	IEnumerator MakeStage()
	{
		int i = 0;
		while(i < count)
		{
			yield return new WaitForSeconds(1.5f);
			ResetStage();
			
			leftAnimator.Play("LeftOdenStand");
			rightAnimator.Play("RightOdenStand");
            if(copyOden != null)
            {
                Destroy(copyOden);
            }
			yield return new WaitForSeconds (0.5f);
			
			// The 2 s combo window starts just before the drop.
			StartCoroutine("CheckCombo");
			
			// Gravity is set on the template, so the copy inherits it and the value carries over.
			// Indices 5, 10, 15, 20 and 25 match no branch and keep the previous value: with count
			// 12, drops 0 to 5 use 0.8, 6 to 10 use 1.1 and 11 uses 1.4.
			if(i >= 0 && i < 5)
			{
				gameObjectOden.rigidbody2D.gravityScale = 0.8f;
			}
			if(i < 10 && i > 5)
			{
				gameObjectOden.rigidbody2D.gravityScale = 1.1f;
			}
			if(i < 15 && i > 10)
			{
				gameObjectOden.rigidbody2D.gravityScale = 1.4f;
			}
			if(i < 20 && i > 15)
			{
				gameObjectOden.rigidbody2D.gravityScale = 1.7f;
			}
			if(i < 25 && i > 20)
			{
				gameObjectOden.rigidbody2D.gravityScale = 2f;
			}
			if(i > 25)
			{
				gameObjectOden.rigidbody2D.gravityScale = 2.3f;
			}
            // Spawned at (0, 5); the Vector2 gives z = 0.
            copyOden = Instantiate(gameObjectOden) as GameObject;
			copyOden.transform.position = new Vector2(0, 5);
			
			PlaySound((int)ODANGSOUND.DROP);
			
			i ++;			
		}
		yield return new WaitForSeconds(1);
		finish();
	}
	
	/// <summary>
	/// Clears the stage and stands both side fingers, then drops the finish oden from (0, 5) after
	/// 1 s.
	/// </summary>
	IEnumerator finishStage()
	{
		ResetStage();
		leftAnimator.Play("LeftOdenStand");
		rightAnimator.Play("RightOdenStand");
		
        if(copyOden != null)
        {
            Destroy(copyOden);
        }
        
		yield return new WaitForSeconds(1f);
        copyOden = Instantiate(gameObjectfinishOden) as GameObject;
        copyOden.transform.position = new Vector2(0, 5);
		
	}
	
	/// <summary>
	/// Lets a finger animation run 0.1 s, then freezes it until ResetStage.
	/// </summary>
	IEnumerator PauseAnimator(Animator anim)
	{
		yield return new WaitForSeconds(0.1f);
		anim.speed = 0;
	}
	/// <summary>
	/// 1.2 s after the finish is judged, clears the stage, stands the middle finger and starts the
	/// scene change.
	/// </summary>
	IEnumerator gameFinish()
	{
		yield return new WaitForSeconds(1.2f);
		ResetStage();
		
		if(copyOden != null)
		    Destroy(copyOden);
		middleAnimator.Play("MiddleOdenStand");
		
		StartCoroutine("moveSelectScene");
	}
	
	/// <summary>
	/// Banks any combo left, then writes scoreCount, its negation as gameTime, and the grade before
	/// the 4.5 s wait. A run stopped during the wait has already written them, and the next run
	/// overwrites them.
	/// </summary>
	IEnumerator moveSelectScene()
	{		
		QuiescenceTime = 0;
		
		scoreCount += GetComboToScore(comboCount);	//찌꺼기 점수 합침
		
		// 정보 갱신
		Singleton<UserDataManager>.Instance.gameTime		= -scoreCount;
		Singleton<UserDataManager>.Instance.gameScore		= scoreCount;
		Singleton<UserDataManager>.Instance.gameGrade		= GetGrade(scoreCount); 
		
		QuiescenceTime = 0;
		yield return new WaitForSeconds(4.5f);
		
		// Particles was started by name, so this stops it before the scene changes.
		StopCoroutine("Particles");
		
		Application.LoadLevel("ResultScene");
	}
	
	/// <summary>
	/// Pops both hearts to 1.2 scale for 0.1 s.
	/// </summary>
	IEnumerator HeartScale()
	{
		rightHeart.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
		leftHeart.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
		
		yield return new WaitForSeconds(0.1f);
		
		rightHeart.transform.localScale = new Vector3(1f,1f,1f);
		leftHeart.transform.localScale = new Vector3(1f,1f,1f);
	}
	
	/// <summary>
	/// Pulses the push prompt between scale 1.5 and 1, one second each way, while the player is
	/// idle.
	/// </summary>
	IEnumerator PushEffect()
	{
		
		while(isQuiescence)
		{
			LeanTween.scale(push.gameObject,new Vector3(1.5f,1.5f,1.5f),1f);
			yield return new WaitForSeconds(1f);
			LeanTween.scale(push.gameObject,new Vector3(1f,1f,1f),1f);
			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Each frame, past 5 idle seconds it shows the push prompt once and starts PushEffect; under 5
	/// it hides it, stops PushEffect and resets the scale. At exactly 5 neither branch runs.
	/// </summary>
	IEnumerator Timer()
	{
		while(isTimer)
		{
			if(QuiescenceTime > 5 && isQuiescence == false)
			{
				Debug.Log("push");
				isQuiescence = true;
				push.enabled = true;
				StartCoroutine("PushEffect");
			}
			else if(QuiescenceTime < 5)
			{
				Debug.Log("push off");
				isQuiescence = false;
				push.enabled = false;
				StopCoroutine("PushEffect");
				push.transform.localScale = new Vector3(1,1,1);
			}
			
			QuiescenceTime += Time.deltaTime;
			yield return null;
		}
		yield return null;
	}
	
    /// <summary>
    /// Positions in sceneAudioController.AudioDatas; that list's order must match these values.
    /// </summary>
    enum ODANGSOUND
    {
		BUTTON = 0,
		FINSIH = 1,
		ANSWER = 2,
		FAIL = 3,
		FINGER = 4,
		DROP = 5,
		WRONG_ANSWER=6,
		BG =7,
		FEVER=8,
		FINISHBG = 9,
		FINISH_SUCCESS = 10,
		FINISH_FAIL = 11,
		FINISH_MOVE = 12
    }
	
	/// <summary>
	/// Plays one clip over whatever is playing.
	/// </summary>
	void PlaySound(int index)
	{
		sceneAudioController.PlayOneShot(sceneAudioController.AudioDatas[index].clip);
	}
	
	/// <summary>
	/// Loops the clip at the BG position whatever index is passed; the index only appears in the
	/// log.
	/// </summary>
	void PlayBGSound(int index)
	{
		Debug.Log("index : "+index);
		sceneAudioController.MainBgPlayLoop(sceneAudioController.AudioDatas[(int)ODANGSOUND.BG].clip);
	}
    
	void PlayBGStop()
	{
		sceneAudioController.MainBgStop();
	}
	

	void PlayFeverBGSound(int index)
	{
		sceneAudioController.FeverBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}
    
	void PlayFeverBGStop()
	{
		sceneAudioController.FeverBgStop();
	}
	
	void PlayFinishBGSound(int index)
	{
		sceneAudioController.FinishBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}
    
	void PlayFinishBGStop()
	{
		sceneAudioController.FinishBgStop();
	}
	
	/// <summary>
	/// Counts frame time from a drop. If more than comboTime passes before CheckAnswer stops it, it
	/// banks the combo and resets it; with 4 hits in a row, 4 / 3 = 1 adds 1 point.
	/// </summary>
	IEnumerator CheckCombo()
	{
		float time = 0;
		isCombo = true;
		while(isCombo)
		{
			if(comboTime < time)
			{
				scoreCount += GetComboToScore(comboCount);
				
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
	/// 평점 구하기
	/// </summary>
	/// <param name="score"></param>
	/// <returns></returns>
	public string GetGrade(float score)
	{
		// Needs at least six entries. Example: with thresholds 30, 25, 20, 15, 10, 5, a score of
		// 22 is B and 4 is F.
		if (score >= gradeMinScores[0])
			return "S";
		else if (score >= gradeMinScores[1])
			return "A";
		else if (score >= gradeMinScores[2])
			return "B";
		else if (score >= gradeMinScores[3])
			return "C";
		else if (score >= gradeMinScores[4])
			return "D";
		else if(score >= gradeMinScores[5])
			return "E";
		else
			return "F";
	}
	
	/// <summary>
	/// Turns a finished combo into bonus points for scoreCount; 0 to 2 fall to the default of 0.
	/// </summary>
	private int GetComboToScore(int comboCount)
	{
		int score = 0;

		// Combo bonus is banded by thirds: 0–2 combos give 0, 3–5 give 1, 6–8 give 2, 9–11 give 4,
		// 12–14 give 5, 15–17 give 8, 18 or more give 10.
		switch (Mathf.Min(comboCount/3, 6))
		{
		// 1점 획득
		case 1: score = 1; break;
		// 2점 획득
		case 2: score = 2; break;
		// 4점 획득
		case 3: score = 4; break;
		case 4: score = 5; break;
		case 5: score = 8; break;
		// 이후 10점 획득
		case 6: score = 10; break;
		}
		
		// Overrides the band for exactly 15, giving 12 instead of 8; 16 and 17 still give 8.
		if(comboCount == 15)
		{
			score = 12;
		}
				
		return score;
	}
}
