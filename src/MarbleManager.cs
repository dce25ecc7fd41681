/*
 * Runs one timed marble round. After a short start delay the Timer coroutine counts seconds down,
 * and each colour button drops one marble into the bottle through MakeMarble. The 100th marble
 * starts redayFinish, which lowers the bottle case for a timed Finish press that CheckFinish
 * judges; a 101st marble sends the case flying off instead. Coroutines are started and stopped by
 * name, so those strings must match the method names. The time-out, finish and overflow paths all
 * end in moveSelectScene, which writes score, time and grade to UserDataManager and loads the
 * result scene.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MarbleManager : MonoBehaviour
{
	public UISprite finishEffect;
	public UISprite finishText;
	public UISprite boardFinish;

	public GameUiManager ui;

    public GameObject timeObj;
    public SpriteRenderer gamebj;


    public UISceneAudioController sceneAudioController;
	public UISprite push;

	/// <summary>
	/// isQuiescence marks that the idle prompt is showing; QuiescenceTime counts seconds since the
	/// last accepted button press and is reset by each click handler.
	/// </summary>
	bool isQuiescence;
	float QuiescenceTime;

    public GameObject particle;
    public GameObject particlePanel;
    public GameObject nguiBgPrefab;
    private GameObject nguiBg;

	/// <summary>
	/// Holds the five inactive particle instances made in Init; Particles indexes 0 to 4, so it
	/// needs all five.
	/// </summary>
	private List<GameObject> particles = new List<GameObject>();

    private UISprite barRight;
    private UISprite barLeft;
    private UISprite effectStar;
    private UISprite star01;
    private UISprite star02;
    private UISprite finishLight;


    private UIAtlas fever01;
    private UIAtlas fever02;

    /// <summary>
    /// Per-button locks: a click is ignored while its flag is true. MakeMarble clears them after a
    /// normal drop, while the finish, overflow and time-out paths set them to lock all input.
    /// </summary>
    bool isRed = false;
    bool isYellow = false;
    bool isBlue = false;

    public GameObject buttonPrefab;
    private UILabel scoreLabel;
    private UISprite scoreBg;
    private int totalScore = 0;
    
    public GameObject finishButtonPrefab;
    
    private GameObject finishObj;
    private UISprite finishBoader;
    private UISprite finishLamp;

    /// <summary>
    /// Stays true until FinishButtonClick, which ends the blinking loop in finishAnimation.
    /// </summary>
    bool isFinish = true;
    /// <summary>
    /// Remaining round time. Timer subtracts frame time from it, CheckFinish adds or removes one
    /// second, and moveSelectScene turns it into score, time and grade against maxSeconds.
    /// </summary>
    public float seconds = 15;
    public float finishSeconds = 3;
    public float maxSeconds = 15;
    public float finishMaxSeceonds = 3;
    bool isFinishTimer = true;
    bool isTimer = false;
    public UISlider timeSlider;

    public int comboCount;
    public int feverCount;
    
    private bool isFever = true;

    bool isFeverCheck = false;

    private List<string> listStar = new List<string>();
    private List<string> listBar = new List<string>();
    private List<string> listEffectStar = new List<string>();

    public int count = 10;
    public int itemScore = 100;
    public int feverScore = 2;
    /// <summary>
    /// Flipped in sign after every marble, so drops alternate 0.01 left and right of the button's
    /// lane instead of stacking on one spot.
    /// </summary>
    float marblePosOffset = 0.01f;
    /// <summary>
    /// Number of marbles dropped: 100 starts the finish, and any more ends the round as a miss.
    /// </summary>
    int marbleCnt;

    /// <summary>
    /// Values are indexes into sceneAudioController.AudioDatas, so their order must match that
    /// array.
    /// </summary>
    enum MARBLESOUND
    {
        BUTTON = 0,
        FINISH,
        ANSWER,
        DROP,
        WRONG_ANSWER,
        BG,
        FEVER,
        FINISHBG,
        FINISH_SUCCESS,
        FINISH_FAIL,
        FINISH_MOVE,
        TIME,
		MOVE
    }
    public GameObject bottle;
    public GameObject bottleBasePsy;
    public GameObject bottleCase;
    public GameObject marblePrefab;

    public GameObject gamePanel;
    public UILabel missionLabel;
    public UILabel marbleCountLabel;

    //shake
    private static float duration = 0.2f;
    /// <summary>
    /// Shake lasts duration seconds and moves the camera up to magnitude units on each axis.
    /// </summary>
    private static float magnitude = 0.1f;

    void Awake()
    {
        ui = GetComponent<GameUiManager>();
    }
    void Start()
    {
        Screen.SetResolution(720, 1280, true);
        Init();
        PlayBGSound((int)MARBLESOUND.BG);
    }

    IEnumerator GameStart()
    {
        // Waits 0.5 s, shows the start message, then waits another second before clicks count,
        // since the click handlers need isTimer to be true.
        yield return new WaitForSeconds(.5f);
        ui.UpdateGameStart("GAME START");
        yield return new WaitForSeconds(1.0f);
        isTimer = true;
        StartCoroutine("Timer");
    }
    IEnumerator Particles()
    {
        // Loops until moveSelectScene stops it by name, bursting each of the five emitters in turn
        // at a random spot inside its own screen region.
        while (true)
        {
            particles[0].transform.localPosition = new Vector3(UnityEngine.Random.Range(-100f, -200f), UnityEngine.Random.Range( 50f, 150f), 0);
            particles[0].SetActive(true);
            particles[0].GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.1f);
            particles[0].GetComponent<ParticleSystem>().Stop();

            particles[1].transform.localPosition = new Vector3(UnityEngine.Random.Range(-100f, -200f), UnityEngine.Random.Range( 380f, 480f), 0);
            particles[1].SetActive(true);
            particles[1].GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.2f);
            particles[1].GetComponent<ParticleSystem>().Stop();

            particles[2].transform.localPosition = new Vector3(UnityEngine.Random.Range(100f, 200f), UnityEngine.Random.Range( 370f, 480f), 0);
            particles[2].SetActive(true);
            particles[2].GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.1f);
            particles[2].GetComponent<ParticleSystem>().Stop();

            particles[3].transform.localPosition = new Vector3(UnityEngine.Random.Range(150f, 280f), UnityEngine.Random.Range( 50f, 150f), 0);
            particles[3].SetActive(true);
            particles[3].GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.1f);
            particles[3].GetComponent<ParticleSystem>().Stop();

            particles[4].transform.localPosition = new Vector3(UnityEngine.Random.Range(50f, 150f), UnityEngine.Random.Range( 370f, 480f), 0);
            particles[4].SetActive(true);
            particles[4].GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.1f);
            particles[4].GetComponent<ParticleSystem>().Stop();
            
        }
    }
    void Update()
    {
        // On Android the back key leaves the round for the mode scene chosen by the stored game
        // mode.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                int gameMode = Singleton<UserDataManager>.Instance.GetGameMode();
                if (gameMode == Constants.GAME_STORY_MODE)
                {
                    Application.LoadLevel( "StroyMode" );
                }
                else
                {
                    Application.LoadLevel( "FreeMode" );
                }
            }
        }
    }
    void Init()
    {
        // InitBg must run before InitFever, which searches the background instance for its
        // sprites.
        InitBg();
        InitFever();
        InitMission();
        // Created before GameStart, so Particles always finds its five entries.
        for (int i = 0; i < 5; i++)
        {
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

    void InitBg()
    {
        nguiBg = NGUITools.AddChild(gamePanel, nguiBgPrefab);
        UILabel lblDesc = nguiBg.GetComponentInChildren<UILabel>();
        lblDesc.transform.localPosition = new Vector3( 0f, 0f, 0f);
        lblDesc.enabled = false;
    }

    void InitFever()
    {
        // Index order matters: feverAnimation cycles listBar 0 to 2, and FeverEnd restores
        // listBar[3] as the normal bar.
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


        // Sprites are picked by exact child name; the prefab needs a child named Score_BG, since
        // scoreBg is used right after the search.
        UISprite[] sprites = nguiBg.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name == "Fever_Left")
            {
                barLeft = sprite;
            }
            else if (sprite.name == "Fever_Right")
            {
                barRight = sprite;
            }
            else if (sprite.name == "fever_effect_Star")
            {
                effectStar = sprite;
            }
            else if (sprite.name == "Fever_Star01")
            {
                star01 = sprite;
            }
            else if (sprite.name == "Fever_Star02")
            {
                star02 = sprite;
            }
            else if (sprite.name == "Score_BG")
            {
                scoreBg = sprite;
            }
        }
        scoreBg.enabled = false;

        // The two atlases hold the six fever frames, and feverAnimation switches to fever02 for
        // listEffectStar 3 to 5.
        fever01 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_00", typeof(UIAtlas)) as UIAtlas;
        fever02 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_01", typeof(UIAtlas)) as UIAtlas;

    }
    void InitMission()
    {
        missionLabel.text = "C100";
    }
    void MakeFinishButton()
    {
        // Routes the button's UIButtonMessage to FinishButtonClick on this object. The prefab
        // needs a FeverLight sprite, because finishLight is disabled after the search.
        finishObj = NGUITools.AddChild(gamePanel, finishButtonPrefab);
        finishObj.SetActive(true);
        finishObj.transform.localPosition = new Vector3(0, -400f,100);
        finishObj.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        UISprite[] sprites = finishObj.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name == "Button")
            {
                UIButtonMessage buttonMessage = sprite.GetComponent<UIButtonMessage>();
                buttonMessage.target = gameObject;
                buttonMessage.functionName = "FinishButtonClick";
            }
            else if (sprite.name == "Border")
            {
                finishBoader = sprite;
            }
            else if (sprite.name == "FinishLamp")
            {
                finishLamp = sprite;
            }
            else if (sprite.name == "FeverLight")
            {
                finishLight = sprite;
            }
        }
        finishLight.enabled = false;
    }

    void RedButtonClick()
    {
		// Accepted only once the round timer runs and this button is unlocked; MakeMarble or
		// redayFinish unlock it again, but after the 100th marble it stays locked.
		if (isRed == false && isTimer == true) 
		{
            QuiescenceTime = 0;
            PlaySound((int)MARBLESOUND.BUTTON);
        	isRed = true;
        	// -0.1 places red left of centre; yellow uses 0 and blue uses 0.1.
        	MakeMarble(-0.1f);
		}
    }
    void YellowButtonClick()
    {
		if (isYellow == false && isTimer == true) 
		{
            QuiescenceTime = 0;
            PlaySound((int)MARBLESOUND.BUTTON);

    		Debug.Log("click");
    		isYellow = true;
    		MakeMarble( 0f );
		}
    }
    void BlueButtonClick()
    {
		if (isBlue == false && isTimer == true) 
		{
            QuiescenceTime = 0;
            PlaySound((int)MARBLESOUND.BUTTON);

        	isBlue = true;
        	MakeMarble( 0.1f );
		}
    }
    /// <summary>
    /// Stops the timer and the blinking, then lets CheckFinish judge the press where the bottle
    /// case is now.
    /// </summary>
    void FinishButtonClick()
    {
        QuiescenceTime = 0;
        PlaySound((int)MARBLESOUND.FINISH);
    	isRed = true;
    	isYellow = true;
    	isBlue = true;
        isTimer = false;
        isFinish = false;
        isFever = false;
        StartCoroutine("CheckFinish");
        StopCoroutine("finishAnimation");
    }
    IEnumerator moveSelectScene()
    {
        // Score is three points per remaining second, truncated: 5.5 s left gives 16.
        Singleton<UserDataManager>.Instance.gameScore = (int)(seconds * 3.0f);
        Debug.Log("maxSeconds :" + maxSeconds + "seconds : " + seconds + "result" + (maxSeconds - seconds));
        Singleton<UserDataManager>.Instance.gameTime = maxSeconds - seconds;

        string grade = string.Empty;
        // Grade goes by elapsed time: with maxSeconds 15 and 5.5 s left, 9.5 s elapsed gives A,
        // and under 9 s gives S.
        float resultSeconds = maxSeconds - seconds;
        if (resultSeconds >= 15.0f)
        {
            grade = "F";
        }
        else if (resultSeconds < 15.0f && resultSeconds > 14.0f)
        {
            grade = "E";
        }
        else if (resultSeconds < 14.0f && resultSeconds > 13.0f)
        {
            grade = "D";
        }
        else if (resultSeconds < 13.0f && resultSeconds > 11.0f)
        {
            grade = "C";
        }
        else if (resultSeconds < 11.0f && resultSeconds > 10.0f)
        {
            grade = "B";
        }
        else if (resultSeconds < 10.0f && resultSeconds > 9.0f)
        {
            grade = "A";
        }
        else if (resultSeconds < 9.0f)
        {
            grade = "S";
        }
        Debug.Log(grade);
        Singleton<UserDataManager>.Instance.gameGrade = grade;
        
        // Holds five seconds so the result message and particles play before the scene changes.
        yield return new WaitForSeconds(5.0f);
        StopCoroutine("Particles");
        Application.LoadLevel("ResultScene");
    }
    IEnumerator finishAnimation()
    {
        // Builds the finish button, then swaps the main and fever music for the finish loop before
        // blinking starts.
        MakeFinishButton();
        finishObj.SetActive(true);
        PlayBGStop();
        PlayFeverBGStop();
        PlayFinishBGSound((int)MARBLESOUND.FINISHBG);
        // Blinks the border, lamp and light every 0.05 s until FinishButtonClick clears isFinish
        // or the coroutine is stopped by name.
        while (isFinish)
        {
            if (finishBoader != null)
            {
                finishBoader.spriteName = "finish_guage02";
            }
            if (finishLamp != null)
            {
                finishLamp.enabled = true;
            }
            if (finishLight != null)
            {
                finishLight.enabled = true;
            }
            yield return new WaitForSeconds(0.05f);
            if (finishBoader != null)
            {
                finishBoader.spriteName = "finish_guage01";
            }
            if (finishLamp != null)
            {
                finishLamp.enabled = false;
            }
            if (finishLight != null)
            {
                finishLight.enabled = false;
            }
            yield return new WaitForSeconds(0.05f);

        }
        yield return null;
    }
    /// <summary>
    /// Ends the fever after the 5 s Invoke from feverAnimation: it brings back the main music,
    /// stops the animation and restores the normal sprites and atlas. isFever is left true, so a
    /// later feverAnimation loops again.
    /// </summary>
    void FeverEnd()
    {
        PlayFeverBGStop();
        PlayBGSound((int)MARBLESOUND.BG);
        isFever = false;
        isFeverCheck = false;
        feverCount = 0;
        StopCoroutine("feverAnimation");
        isFever = true;
        star01.spriteName = listStar[0];
        star01.transform.localScale = new Vector3(720,174,1);
        barLeft.spriteName = listBar[3];
        barRight.spriteName = listBar[3];
        effectStar.atlas = fever01;
        effectStar.enabled = false;
    }

    IEnumerator feverAnimation()
    {
        Invoke("FeverEnd", 5);

        PlayBGStop();
        PlayFeverBGSound((int)MARBLESOUND.FEVER);
        
        effectStar.enabled = true;
        // Six frames at 0.1 s make one 0.6 s cycle, repeated until FeverEnd stops the coroutine.
        float delayTime = 0.1f;
        while (isFever)
        {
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
    IEnumerator Shake()
    {
        
        float elapsed = 0.0f;
    
        Vector3 originalCamPos = Camera.main.transform.position;
    
        while (elapsed < duration)
        {
    
            elapsed += Time.deltaTime;         
    
            float percentComplete = elapsed / duration;         
            // The damper holds at 1 for the first 75% of the shake, then falls to 0: at 87.5% the
            // clamp gives 4*0.875-3 = 0.5, so the damper is 0.5.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
    
            // map value to [-1, 1]
            float x = UnityEngine.Random.value * 2.0f - 1.0f;
            float y = UnityEngine.Random.value * 2.0f - 1.0f;
            x *= magnitude*damper;
            y *= magnitude*damper;
    
            // x and y are set as offsets from the origin, not from the original position; only z
            // is kept until the final restore.
            Camera.main.transform.position = new Vector3(x, y, originalCamPos.z);
                
            yield return null;
        }
    
        Camera.main.transform.position = originalCamPos;
        // After the shake, the combo and fever counts reset and all buttons unlock.
        comboCount = 0;
        feverCount = 0;
        isRed = false;
        isYellow = false;
        isBlue = false;
    }
    IEnumerator Timer()
    {
        // Runs once per frame while isTimer holds; redayFinish stops it by name, which skips the
        // time-out code after the loop.
        while (isTimer)
        {
            
            // seconds < -0 compares with zero, so the loop ends on the first frame after the time
            // runs out.
            if (seconds < -0)
            {
                PlayTimeStop();
                timeSlider.sliderValue = 0;
                isTimer = false;
                break;
            }
            if (seconds < 7 && seconds > 3)
            {
                timeSlider.foregroundWidget.color = Color.yellow;
            }
            // Under 3 s, the tick sound and the slider shake are triggered every frame.
            if (seconds < 3)
            {
                PlayTimeSound((int)MARBLESOUND.TIME);
                iTween.ShakePosition(timeObj, iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
                timeSlider.foregroundWidget.color = new Color(255, 0, 0, 1);
            }

			// After 5 s without an accepted click the push prompt appears and pulses; any click
			// resets QuiescenceTime, which hides the prompt on the next frame.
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
				push.transform.localScale = new Vector3(1, 1, 1);
			}
            QuiescenceTime += Time.deltaTime;
            seconds -= Time.deltaTime;
            // The slider shows the remaining fraction: 7.5 of 15 seconds gives 0.5.
            timeSlider.sliderValue = (seconds / maxSeconds);
            yield return null;

        }
        
        // Reached only when the loop ends through isTimer: input locks, seconds is zeroed and the
        // result sequence starts.
        isRed = true;
        isYellow = true;
        isBlue = true;
        ui.UpdateMessage("Time  Out");
        seconds = 0;
        StartCoroutine("moveSelectScene");
        yield return null;
    }
    public void MakeMarble(float pos)
    {
        Debug.Log("what?");
        PlaySound((int)MARBLESOUND.DROP);
        // The bottle and its physics base sink a step per marble while the previous count is 11 to
        // 99, so 89 drops lower them by 1.068 and 1.513 units.
        if (marbleCnt > 10)
        {
            if (marbleCnt < 100)
            {
                bottle.transform.position = new Vector3(bottle.transform.position.x, bottle.transform.position.y - 0.012f, 0);
                bottleBasePsy.transform.position = new Vector3(bottleBasePsy.transform.position.x, bottleBasePsy.transform.position.y - 0.017f, 0);
            }
        }
        marbleCountLabel.text = "" + (++marbleCnt);
        string itemName = "candy_";
        string item = string.Empty;
        // Integer Range excludes 10, so random is 1 to 9 and the sprite name is always candy_01 to
        // candy_09.
        int random = UnityEngine.Random.Range(1, 10);
        
        if (random < 10) item = itemName + "0" + random;
        else item = itemName +random;
        GameObject gameObject = NGUITools.AddChild( gamePanel, marblePrefab );
        gameObject.transform.localScale = new Vector3(120, 120, 0);
        gameObject.transform.localPosition = new Vector3(0f + pos + marblePosOffset, 800, 0);
        UISprite sprite = gameObject.GetComponentInChildren<UISprite>();
        sprite.spriteName = item;
        sprite.depth = 18;


        marblePosOffset = -marblePosOffset;
        // The 100th marble starts the finish, any marble past that stops every round coroutine and
        // plays the miss flight, and below 100 the buttons unlock for the next click.
        if (marbleCnt == 100)
        {
            StartCoroutine("redayFinish");
        }
        else if (marbleCnt > 100)
        {
            
            isRed = true;
            isYellow = true;
            isBlue = true;
            StopCoroutine("redayFinish");
            StopCoroutine("feverAnimation");
            StopCoroutine("Timer");
            StopCoroutine("finishAnimation");
            StopCoroutine("CheckFinish");
            StopCoroutine("BottleCaseMove");
            // false selects the miss path, which ends in moveSelectScene.
            StartCoroutine("BottleCaseMove", false);
            Destroy(finishObj);
        }
        else
        {
            isRed = false;
            isYellow = false;
            isBlue = false;
        }
        
    }

    /// <summary>
    /// Runs right away up to its first yield, so this unlock happens before MakeMarble returns.
    /// isTimer stays true, so clicks remain possible and a 101st marble triggers the overflow path.
    /// </summary>
    IEnumerator redayFinish()
    {
        PlayTimeStop();
        isRed = false;
        isYellow = false;
        isBlue = false;

        yield return new WaitForSeconds(1f);
        timeSlider.gameObject.SetActive(false);
        StopCoroutine("Timer");
        float itemPosOffY = 250f;
        Vector3 endPos = new Vector3(buttonPrefab.transform.localPosition.x, buttonPrefab.transform.localPosition.y - itemPosOffY,0);
        float time = 0.0f;

        // t grows by frame time and Lerp clamps it to 1, so the buttons land exactly on endPos and
        // the loop ends within about a second.
        while (endPos != buttonPrefab.transform.localPosition)
        {
            time += Time.deltaTime * 1f;
            buttonPrefab.transform.localPosition = Vector3.Lerp(buttonPrefab.transform.localPosition, endPos, time);
            
            yield return new WaitForEndOfFrame();
        }
        boardFinish.enabled = true;
        // The finish banner and text slide in, then both leave to x = -7 after 1.2 s; the 1.8 s
        // wait covers the whole tween.
        LeanTween.move(finishEffect.gameObject, new Vector3(0,0.6f,0), 0.5f).setEase(LeanTweenType.easeOutBack);
		PlaySound((int)MARBLESOUND.FINISH_MOVE);
		LeanTween.move(finishText.gameObject, new Vector3(0,0.6f,0), 0.5f).setEase(LeanTweenType.easeOutBack).setDelay(0.2f);

		LeanTween.move(finishEffect.gameObject, new Vector3(-7,0.6f,0), 0.5f).setEase(LeanTweenType.easeOutBack).setDelay(1.2f);
		LeanTween.move(finishText.gameObject, new Vector3(-7,0.6f,0), 0.5f).setEase(LeanTweenType.easeOutBack).setDelay(1.2f);

		yield return new WaitForSeconds(1.8f);
        StartCoroutine("finishAnimation");
        StartCoroutine("BottleCaseMove", true);
        
    }

    /// <summary>
    /// Drops the case from y = 1.5 after a one-second pause. With isSuccess, the 0.03-per-frame
    /// descent gives the player time to press Finish; if the case passes y = 0.19 unpressed,
    /// CheckFinish runs with it below the window and judges a miss. With false, the case falls
    /// faster, flies off to the right and ends the round.
    /// </summary>
    IEnumerator BottleCaseMove(bool isSuccess)
    {
        bottleCase.transform.position = new Vector3(0, 1.5f, 0);
        PlaySound((int)MARBLESOUND.MOVE);
        yield return new WaitForSeconds(1);
        if (isSuccess) 
        {
            Vector3 targetPos = new Vector3(0,0.19f,0);
            while (targetPos.y <= bottleCase.transform.position.y)
            {
                bottleCase.transform.position = new Vector3(0, bottleCase.transform.position.y - 0.03f, 0);
                yield return new WaitForEndOfFrame();
            }
            StopCoroutine("finishAnimation");
            StartCoroutine("CheckFinish");
        }
        else 
        {
            Vector3 missTargetPos = new Vector3(0,0.19f,0);
            while (missTargetPos.y <= bottleCase.transform.position.y)
            {
                bottleCase.transform.position = new Vector3(0.1f, bottleCase.transform.position.y - 0.06f, 0);
                yield return new WaitForEndOfFrame();
            }
            
            yield return new WaitForSeconds(0.05f);
            Vector3 missTargetPos2 = new Vector3(10f, 0.548f, 0);
            while (missTargetPos2.x >= bottleCase.transform.position.x)
            {
                bottleCase.transform.position = new Vector3(bottleCase.transform.position.x + 0.4f, bottleCase.transform.position.y + 0.2f, 0);
                yield return new WaitForEndOfFrame();
            }
            seconds = 0;
            StartCoroutine("moveSelectScene");
        }
        yield return null;
    }

    IEnumerator CheckFinish()
    {
        // Locks all buttons and stops BottleCaseMove first, so the case stays where it was when
        // Finish was pressed.
        isRed = true;
        isYellow = true;
        isBlue = true;

        StopCoroutine("BottleCaseMove");
        Destroy(finishObj);
        Vector3 targetPos = new Vector3(0,0.19f,0);
        // Success needs the case within 0.5 above 0.19 at press time: y = 0.5 succeeds, while y =
        // 0.8 or a case already below 0.19 fails.
        if (targetPos.y <= bottleCase.transform.position.y && bottleCase.transform.position.y < (targetPos.y + 0.5f))
        {
            PlaySound((int)MARBLESOUND.FINISH_SUCCESS);
            PlaySound((int)MARBLESOUND.ANSWER);
            Debug.Log("okay");
            Vector3 successPos = new Vector3(0,0.19f,0);
            while (successPos.y <= bottleCase.transform.position.y)
            {
                bottleCase.transform.position = new Vector3(0, bottleCase.transform.position.y - 0.03f, 0);
                yield return new WaitForEndOfFrame();
            }

            ui.UpdateMessage("FINISH SUCCESS");
            StartCoroutine("Particles");
            // A hit adds one second before scoring and a miss removes one, shifting both score and
            // grade.
            seconds += 1;
            Debug.Log("seconds :" + seconds);
        }
        else
        {
            PlaySound((int)MARBLESOUND.FINISH_FAIL);
            PlaySound((int)MARBLESOUND.WRONG_ANSWER);
            Debug.Log("fail : " + targetPos.y + " , " + bottleCase.transform.position.y);
            while (targetPos.y <= bottleCase.transform.position.y)
            {
                bottleCase.transform.position = new Vector3(0, bottleCase.transform.position.y - 0.03f, 0);
                yield return new WaitForEndOfFrame();
            }
            
            yield return new WaitForSeconds(0.05f);
            Vector3 missTargetPos2 = new Vector3(10f, 0.548f, 0);
            while (missTargetPos2.x >= bottleCase.transform.position.x)
            {
                bottleCase.transform.position = new Vector3(bottleCase.transform.position.x + 0.4f, bottleCase.transform.position.y + 0.2f, 0);
                yield return new WaitForEndOfFrame();
            }
            ui.UpdateMessage("FINISH FAIL");
            seconds -= 1;
            Debug.Log("seconds :" + seconds);
        }
        
        StopCoroutine("Timer");
        StartCoroutine("moveSelectScene");
        
        yield return null;
    }
    IEnumerator FinishTime()
    {
        // Drains the finish border at 0.3 per second, about 3.3 s from full, and destroys the
        // finish button once fillAmount reads zero.
        while (isFinishTimer)
        {
            if (finishBoader.fillAmount == 0)
            {
                isFinishTimer = false;
                Destroy(finishObj);
            }
            finishBoader.fillAmount -= 0.3f * Time.deltaTime;
            yield return null;
        }
        Debug.Log("what?");
        yield return null;
    }

	IEnumerator PushEffect()
	{
		// Pulses the push prompt to 1.5 scale and back, two seconds per cycle, until Timer clears
		// isQuiescence or stops this coroutine.
		while(isQuiescence)
		{

			LeanTween.scale(push.gameObject,new Vector3(1.5f,1.5f,1.5f),1.0f);
			yield return new WaitForSeconds(1.0f);
			LeanTween.scale(push.gameObject,new Vector3(1f,1f,1f),1.0f);
			yield return new WaitForSeconds(1.0f);
		}
	}
    /// <summary>
    /// Each helper looks up its clip by MARBLESOUND index in AudioDatas; the BG helpers start or
    /// stop the controller's main, fever and finish loops.
    /// </summary>
    void PlaySound( int index )
    {
        sceneAudioController.PlayOneShot( sceneAudioController.AudioDatas[ index ].clip );
    }

    void PlayBGSound(int index)
    {
        sceneAudioController.MainBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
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
    void PlayTimeSound(int index)
    {
        // The countdown tick has its own play and stop calls, so PlayTimeStop can cut it when time
        // ends or the finish begins.
        sceneAudioController.TimePlayOneShot(sceneAudioController.AudioDatas[index].clip);
    }
    void PlayTimeStop()
    {
        sceneAudioController.TimeStop();
    }
}
