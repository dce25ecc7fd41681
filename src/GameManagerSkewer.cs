/*
 * Runs a round-based skewer game: Start loads sprites and sound, and GameStart opens input and
 * launches Timer and MakeStage. MakeStage plays stageCount rounds; each resets bar and hand,
 * spawns a random arraySet prefab with random sprites, and accepts one red, yellow or blue press
 * through the shared isReset flag. After the last round redayFinish ends fever, slides the buttons
 * away, shows the finish banner and flashing finish button, then stores score and grade and loads
 * ResultScene. Coroutines are started and stopped by string name and cooperate through flags such
 * as isTimer, isFever, isFinish and isQuiescence.
 */
using UnityEngine;
using System.Collections;

public class GameManagerSkewer : MonoBehaviour
{
    // score system
    public float[] gradeMinScores;
	
	/// <summary>
	/// Each member's position is used as an index into sceneAudioController.AudioDatas, so BUTTON
	/// is entry 0, BG 7, FEVER 8, FINISHBG 9 and FINISH_MOVE 12; reordering members changes which
	/// clip plays.
	/// </summary>
	private enum SKEWERSOUND
    {
        BUTTON,
        FINISH,
        ANSWER,
        FAIL,
        NUMBER,
        SUCCESS,
        WRONG_ANSWER,
        BG,
        FEVER,
        FINISHBG,
        FINISH_SUCCESS,
        FINISH_FAIL,
        FINISH_MOVE
    }

    static int MAX_IMAGE_SIZE = 12;

    //Screen Shake
    static float duration = 0.2f;
    /// <summary>
    /// Shake lasts duration seconds and moves the camera by at most this many units on each of x
    /// and y.
    /// </summary>
    static float magnitude = 0.1f;

    public int stageCount = 11;

    public GameUiManager ui;

    public bool isFever = true;
    public UISprite finishEffect;
    public UISprite finishText;
    public UISprite boardFinish;
    public UISprite push;

    /// <summary>
    /// isQuiescence is set once QuiescenceTime, the seconds since the last accepted press, passes
    /// 5; Timer uses it to show and pulse the push prompt.
    /// </summary>
    private bool isQuiescence = false;
    private float QuiescenceTime = 0f;

    public UISceneAudioController sceneAudioController;

    public GameObject[] arraySet;
    public GameObject[] arrayDummys;

    public GameObject gameObjectCatchBG;
    public GameObject finishButton;
    public GameObject finishHotDog;

    public Bar barForScore;

    public GameObject gameObjectButtonSet;

    public System.Collections.Generic.List<Sprite> listStar = new System.Collections.Generic.List<Sprite>();
    public System.Collections.Generic.List<Sprite> listBar = new System.Collections.Generic.List<Sprite>();
    public System.Collections.Generic.List<Sprite> listEffectStar = new System.Collections.Generic.List<Sprite>();

    public bool isLast;

    /// <summary>
    /// True while a press is allowed: MakeStage sets it each round and the first accepted press
    /// clears it, so only one press counts per round.
    /// </summary>
    private bool isReset;

    private GameObject barGameObject;

    public GameObject buttonPrefab;

    private Sprite[] sprites;

    public GameObject hand;
    public SpriteRenderer barRight;
    public SpriteRenderer barLeft;
    public SpriteRenderer effectStar;
    public SpriteRenderer star;
    public SpriteRenderer scoreBG;
    public bool isCombo;
    public int comboCount;
    public float comboTime = 3f;
    public int feverCount;
    public bool isFeverCheck;
    public int scoreCount;

    public GameObject finishButtonPrefab;
    GameObject finishObj;
    UISprite finishBoader;
    UISprite finishLamp;
    UISprite finishLight;
    private bool isFinish = true;


    public UILabel timerLabel;
    private bool isTimer = false;
    public float seconds = 60f;

    public GameObject panel;

    public bool isblue;
    public bool isRed;

    void Awake()
    {
        ui = GetComponent<GameUiManager>();
    }
    
    // Use this for initialization
    void Start()
    {
        Screen.SetResolution(720, 1280, true);

		PlayBGSound((int)SKEWERSOUND.BG);
        
        // List order matters: feverAnimation and FeverEnd pick these by index, with listStar[0]
        // and listBar[3] (guide_normal) as the normal look and listEffectStar holding six frames.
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

        sprites = new Sprite[MAX_IMAGE_SIZE];
        string preUrl = "Images/2D_Images/Skewer/obj_";
        // Builds obj_01 to obj_12, adding a leading zero below 10; e.g. i = 3 gives obj_03 stored
        // in sprites[2], and i = 12 gives obj_12 in sprites[11].
        for (int i = 1; i <= MAX_IMAGE_SIZE; i++) {
            string url = string.Empty;
            if (i < 10) {
                url = preUrl + "0" + i;
            } else {
                url = preUrl + i;
            }
            sprites[i -1] = Resources.Load<Sprite>(url);
        }
        
        barGameObject = barForScore.gameObject;
        effectStar.enabled = false;

        StartCoroutine("GameStart");
    }
    IEnumerator GameStart() {     
        yield return new WaitForSeconds(0.5f);
        ui.UpdateGameStart("GAME START");
        
        yield return new WaitForSeconds(1.0f);

        // Presses check isTimer, so none is accepted before this point; MakeStage still waits one
        // more second before the first round opens isReset.
        isTimer = true;
        StartCoroutine("Timer");
        StartCoroutine(MakeStage());
    }
    
    void Update()
    {
        // On Android the back key loads StroyMode when UserDataManager reports
        // Constants.GAME_STORY_MODE, otherwise FreeMode.
        if (Application.platform == RuntimePlatform.Android)
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    int mode = Singleton<UserDataManager>.Instance.GetGameMode();
                    if (mode == Constants.GAME_STORY_MODE)
                        Application.LoadLevel("StroyMode");
                    else
                        Application.LoadLevel("FreeMode");
                }
            }
    }
    
    void RedButtonClick()
    {
        // isReset limits input to one press per round, and isTimer blocks presses before GameStart
        // finishes and after the finish button is pressed.
        if (isReset && isTimer)
        {
            QuiescenceTime = 0;
			PlaySound((int)SKEWERSOUND.BUTTON);
            isReset = false;
            isRed = true;
            // Red tilts the bar to -20 degrees about z and moves the hand with it, while yellow
            // only raises the bar to y = -1.5 and blue mirrors red at +20 degrees.
            barGameObject.transform.position = new Vector2(-0.1f, -1.1f);
            barGameObject.transform.rotation = Quaternion.Euler(0, 0, -20);
            hand.transform.rotation = Quaternion.Euler(0, 0, -21);
            hand.transform.position = new Vector2(-0.1625f, -0.8f);
        }
    }

    void YellowButtonClick()
    {
        if (isReset && isTimer)
        {
            QuiescenceTime = 0;
			PlaySound((int)SKEWERSOUND.BUTTON);
            isReset = false;
            barGameObject.transform.position = new Vector2(barGameObject.transform.position.x, -1.5f);
            hand.transform.position = new Vector2(0.1f, hand.transform.position.y + 0.1f);
        }
    }

    void BlueButtonClick()
    {
        if (isReset && isTimer)
        {
            QuiescenceTime = 0;
			PlaySound((int)SKEWERSOUND.BUTTON);
            isblue = true;
            isReset = false;
            barGameObject.transform.position = new Vector2(-0.15f, -1.1f);
            barGameObject.transform.rotation = Quaternion.Euler(0, 0, 20);
            hand.transform.rotation = Quaternion.Euler(0, 0, 22);
            hand.transform.position = new Vector2(0.25f, -0.805f);
        }
    }

    void FinishButtonClick()
    {
        if (isReset)
        {
            QuiescenceTime = 0;
			PlaySound((int)SKEWERSOUND.FINISH);
            // Clearing isTimer ends Timer and blocks the colour buttons, clearing isFinish ends
            // the flashing loop, and the named StopCoroutine halts that loop at once before the
            // button object is destroyed.
            isTimer = false;
            isFinish = false;
            isFever = false;
            isReset = false;
            StopCoroutine("finishAnimation");
			DestroyObject(finishObj);

            barGameObject.transform.position = new Vector2(barGameObject.transform.position.x, -1.5f);
                hand.transform.position = new Vector2(0.1f, hand.transform.position.y + 0.1f);
        }
    }

    void TurnOff()
    {
        for (int i = 0; i < arrayDummys.Length; i++)
        {
            arrayDummys[i].SetActive(false);
        }
    }

    /// <summary>
    /// Resets one round: starts a new combo check, hides the catch background, parks the bar at y =
    /// -5.9 with its collider on and isTrigger cleared, centres the hand and hides every dummy.
    /// </summary>
    void ReadyStage()
    {
        Debug.Log("StartCoroutine");
        StartCoroutine("CheckCombo");
        // initialize
        gameObjectCatchBG.SetActive(false);
        barForScore.isTrigger = false;

        barGameObject.transform.position = new Vector2(0.13f, -5.9f);
        barGameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
        barGameObject.collider2D.enabled = true;

        hand.transform.position = new Vector2(0.1f, -1f);
        hand.transform.rotation = Quaternion.Euler(0, 0, 0);

        TurnOff();

    }

    void Finish()
    {
        // StopCoroutine with a string only affects a Particles coroutine that was started by that
        // same name.
        barForScore.StopCoroutine("Particles");
		Debug.Log("grade : " + GetGrade (scoreCount)+", "+scoreCount);
        PlayerPrefs.SetInt("CurrentScore", barForScore.resultScore);
		Singleton<UserDataManager>.Instance.gameScore = scoreCount;
		Singleton<UserDataManager>.Instance.gameTime = -scoreCount;
		Singleton<UserDataManager>.Instance.gameGrade = GetGrade(scoreCount);
        Application.LoadLevel("ResultScene");
    }

    /// <summary>
    /// Each round takes 0.3 s of setup plus 1.4 s of display, so the default 11 rounds last about
    /// 18.7 s after the first 1 s wait.
    /// </summary>
    IEnumerator MakeStage()
    {
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < stageCount; i++)
        {
            ReadyStage();

            yield return new WaitForSeconds(0.3f);

            isReset = true;

            int selectNumber = UnityEngine.Random.Range(0, arraySet.Length);
            GameObject copyObj = Instantiate(arraySet[selectNumber]) as GameObject;
			
            SpriteRenderer[] spriteRenderers = copyObj.GetComponentsInChildren<SpriteRenderer>();
			
            foreach (SpriteRenderer child in spriteRenderers)
            {
                // Random.Range with int bounds excludes the upper bound, so type is 0..11, every
                // slot of the 12-slot array.
                int type = Random.Range(0, MAX_IMAGE_SIZE);
                child.sprite = sprites[type];
            }

            // The set stays for 1.4 s whether or not a button was pressed, then is destroyed and
            // the next round begins.
            yield return new WaitForSeconds(1.4f);

            Destroy(copyObj.gameObject);
        }

        // After the rounds one more reset runs with input open and isLast set, fever is switched
        // off, and redayFinish takes over the ending.
        ReadyStage();
        isReset = true;
        isLast = true;
        isFeverCheck = false;
        feverCount = 0;
        isFever = false;
        StartCoroutine("redayFinish");
    }

    void MakeFinishButton()
    {
        // NGUITools.AddChild creates the prefab under panel; its sprites are then matched by name,
        // and any name not found leaves its field unset, which finishAnimation's null checks allow
        // for.
        finishObj = NGUITools.AddChild(panel, finishButtonPrefab);
        finishObj.SetActive(true);
        finishObj.transform.localPosition = new Vector3(0f, -400f, 100f);
        finishObj.transform.localScale = new Vector3(0.8f, 0.8f, 1f);

        UISprite[] finishSprites = finishObj.GetComponentsInChildren<UISprite>();
        foreach (UISprite child in finishSprites)
        {
            if (child.name == "Button")
            {
                UIButtonMessage message = child.GetComponent<UIButtonMessage>();
                message.target = gameObject;
                message.functionName = "FinishButtonClick";
            }
            else if (child.name == "Border")
            {
                finishBoader = child;
            }
            else if (child.name == "FinishLamp")
            {
                finishLamp = child;
            }
            else if (child.name == "FeverLight")
            {
                finishLight = child;
            }
        }
    }

    /// <summary>
    /// Returns audio, star, bars and effect star to their normal state; reached from the 5 s Invoke
    /// in feverAnimation or directly from redayFinish.
    /// </summary>
    void FeverEnd()
    {
        Debug.Log("end join");
        PlayFeverBGStop();
		PlayBGSound ((int)SKEWERSOUND.BG);
        isFeverCheck = false;
        StopCoroutine("feverAnimation");
        star.sprite = listStar[0];
        barLeft.sprite = listBar[3];
        barRight.sprite = listBar[3];
        effectStar.enabled = false;
        feverCount = 0;
    }

    IEnumerator redayFinish()
    {
       Debug.Log("???????");
       // Cancels the pending 5 s FeverEnd so it does not run again after this direct call.
       CancelInvoke("FeverEnd");
       FeverEnd();
       boardFinish.enabled = true;
       scoreBG.enabled = false;
       barForScore.labelScore.enabled = false;

       yield return new WaitForSeconds(1f);
       
       // Lerp moves from the current position by the fraction time, which grows by deltaTime each
       // frame, so the 250-unit slide eases out; once time reaches 1 Lerp returns endPos exactly
       // and the loop ends, about one second in.
       float itemPosOffY = 250f;
       Vector3 endPos = new Vector3(buttonPrefab.transform.localPosition.x, buttonPrefab.transform.localPosition.y - itemPosOffY, 0f);
       float time = 0;
       
       while (endPos != buttonPrefab.transform.localPosition)
       {
           time += 1f * Time.deltaTime;
           buttonPrefab.transform.localPosition = Vector3.Lerp(buttonPrefab.transform.localPosition, endPos, time);
           yield return new WaitForEndOfFrame();
       }
       
       //버튼 효과

       LeanTween.move(finishEffect.gameObject, new Vector3(0f, 0.6f, 0f), 0.5f).setEase(LeanTweenType.easeOutQuad);
       PlaySound((int)SKEWERSOUND.FINISH_MOVE);

       // finishEffect slides in at once and finishText 0.2 s later, each over 0.5 s, and both
       // leave for x = -7 at 1.2 s, ending at 1.7 s, inside the 1.8 s wait.
       LeanTween.move(finishText.gameObject, new Vector3(0f, 0.6f, 0f), 0.5f).setEase(LeanTweenType.easeOutQuad).setDelay(0.2f);

       LeanTween.move(finishEffect.gameObject, new Vector3(-7f, 0.6f, 0f), 0.5f).setEase(LeanTweenType.easeOutQuad).setDelay(1.2f);
       LeanTween.move(finishText.gameObject, new Vector3(-7f, 0.6f, 0f), 0.5f).setEase(LeanTweenType.easeOutQuad).setDelay(1.2f);
       
       yield return new WaitForSeconds(1.8f);
       
       barForScore.isTrigger = false;
       // Started by name so FinishButtonClick can stop it with the same string.
       StartCoroutine("finishAnimation");

       yield return new WaitForSeconds(2f);
	
       GameObject copyFinal = Instantiate(finishHotDog) as GameObject;

       // Finish runs on this schedule, about 8.8 s after the slide ends, whether or not the finish
       // button was pressed.
       yield return new WaitForSeconds(5f);
       Finish();
    }

    IEnumerator finishAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        MakeFinishButton();
        PlayBGStop();
        PlayFeverBGStop();
		PlayFinishBGSound((int)SKEWERSOUND.FINISHBG);
        finishObj.SetActive(true);

        // Toggles the border sprite, lamp and light every 0.05 s; zeroing QuiescenceTime each pass
        // keeps the idle push prompt hidden.
        while (isFinish)
        {
            QuiescenceTime = 0;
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
    IEnumerator feverAnimation()
    {

        // Fever lasts 5 s: FeverEnd is scheduled now and will clear feverCount and restore the
        // normal sprites.
        Invoke("FeverEnd", 5f);
        PlayBGStop();
		PlayFeverBGSound((int)SKEWERSOUND.FEVER);
        effectStar.enabled = true;

        float delayTime = 0.1f;

        // Six frames of 0.1 s each, so isFever is only checked between full 0.6 s cycles; the star
        // alternates its two sprites while the bars cycle 0, 1, 2 and the effect star 0 to 5.
        while (isFever)
        {
            star.sprite = listStar[1];
            barLeft.sprite = listBar[0];
            barRight.sprite = listBar[0];
            effectStar.sprite = listEffectStar[0];
            yield return new WaitForSeconds(delayTime);

            star.sprite = listStar[0];
            barLeft.sprite = listBar[1];
            barRight.sprite = listBar[1];
            effectStar.sprite = listEffectStar[1];
            yield return new WaitForSeconds(delayTime);

            star.sprite = listStar[1];
            barLeft.sprite = listBar[2];
            barRight.sprite = listBar[2];
            effectStar.sprite = listEffectStar[2];
            yield return new WaitForSeconds(delayTime);

            star.sprite = listStar[0];
            barLeft.sprite = listBar[0];
            barRight.sprite = listBar[0];
            effectStar.sprite = listEffectStar[3];
            yield return new WaitForSeconds(delayTime);

            star.sprite = listStar[1];
            barLeft.sprite = listBar[1];
            barRight.sprite = listBar[1];
            effectStar.sprite = listEffectStar[4];
            yield return new WaitForSeconds(delayTime);

            star.sprite = listStar[0];
            barLeft.sprite = listBar[2];
            barRight.sprite = listBar[2];
            effectStar.sprite = listEffectStar[5];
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
            // damper stays 1 for the first 75% of duration and then falls linearly to 0; e.g. at
            // 87.5% it is 1 - (3.5 - 3) = 0.5.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // map value to [-1, 1]
            float x = UnityEngine.Random.value * 2.0f - 1.0f;
            float y = UnityEngine.Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;

            // x and y are set directly to the offsets, so the shake centres on world x = 0, y = 0;
            // the original position returns once elapsed reaches duration.
            Camera.main.transform.position = new Vector3(x, y, originalCamPos.z);

            yield return null;
        }

        Camera.main.transform.position = originalCamPos;
    }

    IEnumerator Timer()
    {
        while (isTimer)
        {
            // Past 5 s the push prompt is shown and its pulse started once; under 5 s it is hidden
            // and its scale reset; at exactly 5 neither branch runs.
            if (QuiescenceTime > 5 && !isQuiescence)
            {
                isQuiescence = true;
                push.enabled = true;
                StartCoroutine("PushEffect");
            }
            else if(QuiescenceTime < 5)
            {
                isQuiescence = false;
                push.enabled = false;
                StopCoroutine("PushEffect");
                push.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            QuiescenceTime += Time.deltaTime;

            yield return null;
        }
        yield return null;
    }

    IEnumerator PushEffect()
    {
        // Pulses push between scale 1 and 1.5, one second each way, until Timer clears
        // isQuiescence.
        while (isQuiescence)
        {
            LeanTween.scale(push.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1f);
            yield return new WaitForSeconds(1f);
            LeanTween.scale(push.gameObject, new Vector3(1f, 1f, 1f), 1f);
            yield return new WaitForSeconds(1f);
        }
    }

	private void PlaySound(int index)
	{
		sceneAudioController.PlayOneShot( sceneAudioController.AudioDatas[index].clip );
	}

	private void PlayBGSound(int index)
	{
        sceneAudioController.MainBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}

	private void PlayBGStop()
	{
		sceneAudioController.MainBgStop ();
	}

	private void PlayFeverBGSound(int index)
	{
		sceneAudioController.FeverBgPlayLoop ( sceneAudioController.AudioDatas[index].clip );
	}

	private void PlayFeverBGStop()
	{
		sceneAudioController.FeverBgStop ();
	}

	private void PlayFinishBGSound(int index)
	{
		sceneAudioController.FinishBgPlayLoop ( sceneAudioController.AudioDatas[index].clip );
	}

	private void PlayFinishBGStop()
	{
		sceneAudioController.FinishBgStop ();
	}

    /// <summary>
    /// Returns the first grade whose threshold the score meets, checking gradeMinScores[0] down to
    /// [5]; e.g. with 100, 80, 60, 40, 20, 10 a score of 65 gets B and anything under 10 gets F, so
    /// thresholds belong in descending order and six entries are needed.
    /// </summary>
    public string GetGrade(float score)
    {
		if(score >= gradeMinScores[0])
            return "S";

		else if(score >= gradeMinScores[1])
            return "A";

		else if(score >= gradeMinScores[2])
            return "B";

		else if(score >= gradeMinScores[3])
            return "C";

		else if(score >= gradeMinScores[4])
            return "D";

		else if(score >= gradeMinScores[5])
            return "E";

		else 
            return "F";

    }

    /// <summary>
    /// Waits until more than comboTime seconds (3 by default) have passed since ReadyStage started
    /// it, then turns comboCount into points with the bar's GetComboToScore, adds them to
    /// scoreCount and zeroes comboCount.
    /// </summary>
    IEnumerator CheckCombo()
    {
        float time = 0f;
        isCombo = true;
        while (isCombo)
        {
            if (comboTime < time)
            {
                scoreCount += barForScore.GetComboToScore(comboCount);
                comboCount = 0;
                isCombo = false;
                break;
            }
            time += Time.deltaTime;
            yield return null;
        }
        yield return null;
    }
}
