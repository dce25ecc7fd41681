/*
 * Runs a timed colour-matching round on a stack of randomly coloured papers. Red, yellow and blue
 * presses that land within 0.1 s of each other are mixed into one colour, which must match the top
 * paper's tag. A match flies that paper off and feeds a combo, a score and a fever mode that
 * starts after ten matches in a row; a miss shakes the camera and costs a second. When only the
 * bottom finish paper is left, the clock stops and a finish button appears: its gauge drains while
 * the player must tap exactly finishCount times. Every ending goes through moveSelectScene, and
 * coroutines are started and stopped by name, so method names and those strings must stay in step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColoredPaperManager : MonoBehaviour {
    public UISprite finishEffect;
    public UISprite finishText;
    public UISprite boardFinish;
    /// <summary>
    /// Shaken every frame while fewer than five seconds remain.
    /// </summary>
    public GameObject timeObj;
    /// <summary>
    /// Replaced in Awake by the GameUiManager on this same object, so a value set in the Inspector
    /// is not kept.
    /// </summary>
    public GameUiManager ui;
    /// <summary>
    /// Flashed red and white by FinishEffect, then left red when the finish fails and white when it
    /// succeeds.
    /// </summary>
    public SpriteRenderer gamebg;
    /// <summary>
    /// Prompt shown and pulsed by PushEffect after five seconds without a button press.
    /// </summary>
    public UISprite push;
    /// <summary>
    /// True while the idle prompt is showing; it is also the loop condition of PushEffect.
    /// </summary>
    private bool isQuiescence = false;
    /// <summary>
    /// Seconds since the last press. Timer adds frame time to it and every click handler resets it
    /// to 0.
    /// </summary>
    private float QuiescenceTime = 0.0f;
    public UISceneAudioController sceneAudioController;
    public GameObject particle;
    public GameObject particlePanel;
    /// <summary>
    /// Camera jittered by Shake.
    /// </summary>
    public Camera nguiCam;
    public GameObject panel;
    public GameObject nguiBgPrefab;
    GameObject nguiBg;
    GameObject bg;

    UISprite barRight;
    UISprite barLeft;
    UISprite effectStar;
    UISprite star01;
    UISprite star02;
    UISprite scoreBg;
    UISprite finishLight;
    UIAtlas fever01;
    /// <summary>
    /// feverAnimation shows the first three effect frames from fever01 and the last three from
    /// fever02.
    /// </summary>
    UIAtlas fever02;

    /// <summary>
    /// Loop flag of FinishTime, cleared once the finish gauge is empty.
    /// </summary>
    bool isFinishTimer = true;
    bool isCombo = false;
    /// <summary>
    /// Number of papers Init builds. The last one built is the top of the stack, and the first one
    /// becomes the finish paper.
    /// </summary>
    public int count = 20;
    /// <summary>
    /// Exclusive upper bound for the random colour type, so types 0 to 5 map to the six colour
    /// tags.
    /// </summary>
    static int PAPER_MAX_COUNT = 6;
    /// <summary>
    /// Seconds CheckCombo waits after a cleared paper before it banks the combo bonus and resets
    /// the streak.
    /// </summary>
    float comboTime = 1.0f;
    
    /// <summary>
    /// Current streak of matches. It is shown through ui.UpdateCombo and turned into bonus points
    /// by GetComboToScore when the streak breaks.
    /// </summary>
    int comboCount = 0;
    
    int feverCount = 0;
    /// <summary>
    /// Set from fever start until FeverEnd. While it is set, matches pay feverScore times the
    /// normal points and feverCount does not rise.
    /// </summary>
    bool isFeverCheck = false;
    /// <summary>
    /// Loop condition of feverAnimation. FeverEnd leaves it true so a later fever can loop again;
    /// the timeout and finish paths set it false.
    /// </summary>
    bool isFever = true;
    int feverScore = 2;

    /// <summary>
    /// Sprite names looked up by index (star frames 0 and 1, the FEVERTYPE and EFFECTSTARTYPE
    /// values). Init fills these lists, so their order must follow those indexes.
    /// </summary>
    List<string> listStar = new List<string>();
    List<string> listBar = new List<string>();
    List<string> listEffectStar = new List<string>();

    public UILabel timerLabel;
    /// <summary>
    /// Time left. Timer drains it by frame time and Shake takes 1 off for each miss.
    /// </summary>
    public float seconds = 30.0f;
    public float maxSeconds = 30.0f;
    /// <summary>
    /// Set by GameStart after the intro. The colour buttons do nothing before that and after a
    /// timeout.
    /// </summary>
    bool isTimer = false;
    public UISlider timeSlider;

    /// <summary>
    /// Primary colours pressed for the current paper. Each stays set until coloredPaperMove or
    /// Shake clears it, so repeat presses are ignored meanwhile; setting all three locks the
    /// buttons.
    /// </summary>
    bool isRed = false;
    bool isYellow = false;
    bool isBlue = false;

    /// <summary>
    /// Shake length in seconds; magnitude caps the camera offset in world units.
    /// </summary>
    static float duration = 0.2f;
    static float magnitude = 0.1f;

    /// <summary>
    /// Its transform is slid down 250 units by redayFinish when the finish phase begins.
    /// </summary>
    public GameObject buttonPrefab;
    public GameObject coloredPaperPrefab;
    public GameObject finishButtonPrefab;
    GameObject finishObj;
    UISprite finishBoader;
    UISprite finishLamp;
    /// <summary>
    /// Shared world-space target for the paper fly-off and both frog moves; only x and y are ever
    /// set, so z stays 0.
    /// </summary>
    Vector3 targetPos = new Vector3();
    /// <summary>
    /// Paper stack. The last element is the top paper, the one that is answered, shaken and
    /// removed.
    /// </summary>
    List<GameObject> coloredPapers = new List<GameObject>();
    List<GameObject> particles = new List<GameObject>();
    /// <summary>
    /// These strings serve as both tag and sprite name of each paper; colorPaperCheck builds the
    /// same strings from the pressed colours and compares them with the top tag.
    /// </summary>
    static string BLUE = "blue";
    static string GREEN = "green";
    static string ORANGE = "orange";
    static string PURPLE = "purple";
    static string RED = "red";
    static string YELLOW = "yellow";
    static string FINISH = "finish";
    /// <summary>
    /// Keeps finishAnimation blinking the gauge; the timeout and both finish results clear it.
    /// </summary>
    bool isFinish = true;
    public UISprite frog;
    public UISprite frogHand;
    /// <summary>
    /// Points from streak size times 100, doubled during fever. scoreCount, not this total, is what
    /// gets graded and saved.
    /// </summary>
    int totalScore = 0;
    /// <summary>
    /// One per cleared paper plus banked combo bonuses. moveSelectScene grades and saves this
    /// value, and a timeout resets it to 0.
    /// </summary>
    int scoreCount = 0;
    /// <summary>
    /// Taps needed on the finish button. The round succeeds only if this is exactly 0 when the
    /// gauge empties.
    /// </summary>
    public int finishCount = 15;
    public UILabel finishCountLabel;
    /// <summary>
    /// Descending minimum scores for grades S, A, B, C, D and E, read by GetGrade.
    /// </summary>
    public float[] gradeMinScores;
    /// <summary>
    /// True once the gauge falls below 0.3, which keeps FinishEffect flashing.
    /// </summary>
    bool isRight = false;
    /// <summary>
    /// Each value is used as an index into sceneAudioController.AudioDatas, so that list's order
    /// must follow this enum.
    /// </summary>
    enum COLOREDPAPERSOUND
    {
        BUTTON = 0,
        FINISH = 1,
        ANSWER = 2,
        FAIL = 3,
        SUCCESS = 4,
        WRONG_ANSWER = 5,
        BG = 6,
        FEVER = 7,
        FINISHBG = 8,
        FINISH_SUCCESS = 9,
        FINISH_FAIL = 10,
        FINISH_MOVE = 11,
        TIME = 12
    }

    void Awake () {
        // Fetched here so it is set before Start and Init run.
        ui = GetComponent<GameUiManager>();
    }

    // Use this for initialization
	void Start () {
        // Forces a 720x1280 full-screen resolution before the board is built.
        Screen.SetResolution(720, 1280, true);
        // Init ends by starting GameStart, so input and the countdown open only after its intro
        // delays.
        Init ();
        PlayBGSound((int)COLOREDPAPERSOUND.BG);
	}

    /// <summary>
    /// Waits half a second, shows the start banner, waits one more second, then enables the buttons
    /// through isTimer and starts the countdown.
    /// </summary>
    IEnumerator GameStart()
    {
        yield return new WaitForSeconds(0.5f);
        ui.UpdateGameStart("GAME START");
        yield return new WaitForSeconds(1.0f);
        isTimer = true;
        StartCoroutine("Timer");
    }

    void Update()
    {
        // On Android, the back key leaves for the scene that matches the current game mode. No
        // score is stored on this path.
        if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            int gameMode = Singleton<UserDataManager>.Instance.GetGameMode();
            if(gameMode == Constants.GAME_STORY_MODE)
                Application.LoadLevel("StroyMode");
            else
                Application.LoadLevel("FreeMode");
        }
    }

    /// <summary>
    /// Loops forever, firing the five particle objects made in Init in turn at random local
    /// positions. Each plays 0.1 s, except the second at 0.2 s, so a pass takes about 0.6 s. Only
    /// moveSelectScene stops it, and it needs at least five entries in particles.
    /// </summary>
    IEnumerator Particles()
    {
        while (true)
        {
            particles[0].transform.localPosition = new Vector3(Random.Range(-100f, -200f), Random.Range(50f, 150f), 0);
            particles[0].SetActive(true);
            particles[0].GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.1F);
            particles[0].GetComponent<ParticleSystem>().Stop();

            particles[1].transform.localPosition = new Vector3(Random.Range(-100f, -200f), Random.Range(380f, 480f), 0);
            particles[1].SetActive(true);
            particles[1].GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.2F);
            particles[1].GetComponent<ParticleSystem>().Stop();

            particles[2].transform.localPosition = new Vector3(Random.Range(100f, 200f), Random.Range(370f, 480f), 0);
            particles[2].SetActive(true);
            particles[2].GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.1F);
            particles[2].GetComponent<ParticleSystem>().Stop();

            particles[3].transform.localPosition = new Vector3(Random.Range(150f, 280f), Random.Range(50f, 150f), 0);
            particles[3].SetActive(true);
            particles[3].GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.1F);
            particles[3].GetComponent<ParticleSystem>().Stop();

            particles[4].transform.localPosition = new Vector3(Random.Range(50f, 150f), Random.Range(370f, 480f), 0);
            particles[4].SetActive(true);
            particles[4].GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(0.1F);
            particles[4].GetComponent<ParticleSystem>().Stop();

        }
    }


    void Init()
    {
        // The fever bars, stars and score background are found by name among this prefab's
        // children below.
        nguiBg = NGUITools.AddChild(panel, nguiBgPrefab);
        UILabel title = nguiBg.GetComponentInChildren<UILabel>();
        title.enabled = false;
        finishCountLabel.text = "x " + finishCount;

        // The position of each name is its index for the star frames and the FEVERTYPE and
        // EFFECTSTARTYPE values used by feverAnimation and FeverEnd.
        listStar.Add("star_01");
        listStar.Add("star_02");

        listBar.Add("guide_fever_01");
        listBar.Add("guide_fever_02");
        listBar.Add("guide_fever_03");
        listBar.Add("guide_fever_04");
        listBar.Add("guide_normal");

        listEffectStar.Add("fever_01");
        listEffectStar.Add("fever_02");
        listEffectStar.Add("fever_03");
        listEffectStar.Add("fever_04");
        listEffectStar.Add("fever_05");
        listEffectStar.Add("fever_06");

        // The background prefab must contain sprites with these exact names. The fever code and
        // the scoreBg call below use the found fields directly.
        UISprite[] spriteList = nguiBg.GetComponentsInChildren<UISprite>();
        foreach (UISprite s in spriteList)
        {
            if (s.name == "Fever_Left")
            {
                barLeft = s;
            }
            else if (s.name == "Fever_Right")
            {
                barRight = s;
            }
            else if (s.name == "fever_effect_Star")
            {
                effectStar = s;
            }
            else if (s.name == "Fever_Star01")
            {
                star01 = s;
            }
            else if (s.name == "Fever_Star02")
            {
                star02 = s;
            }
            else if (s.name == "Score_BG")
            {
                scoreBg = s;
            }
        }

        // Both atlases come from a Resources folder; feverAnimation and FeverEnd swap effectStar
        // between them.
        fever01 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_00", typeof(UIAtlas)) as UIAtlas;
        fever02 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_01", typeof(UIAtlas)) as UIAtlas;

        // Builds the stack from bottom to top: i = 0 becomes the finish paper and i = count - 1
        // the top paper, which is answered first.
        for (int i = 0; i < count; ++i)
        {
            GameObject coloredPaper = NGUITools.AddChild(gameObject, coloredPaperPrefab);
            coloredPaper.transform.parent = this.transform;
            coloredPaper.transform.localScale = new Vector3(1, 1, 1);
            coloredPaper.transform.position = new Vector3(0, 0, 0);
            Debug.Log(coloredPaper.name);
            // Random.Range with int arguments excludes the maximum, so the type is 0 to 5.
            int random = Random.Range(0, PAPER_MAX_COUNT);
            coloredPapers.Add(makeColoredPaper(coloredPaper, random, i));
        }

        scoreBg.enabled = false;

        targetPos = new Vector3(0, 0, 0);

        // Makes exactly five particles to match the five indexes used by Particles.
        for (int i = 0; i < 5; i++)
        {
            GameObject particle2 = NGUITools.AddChild(particlePanel, particle);
            particle2.transform.parent = particlePanel.transform;
            particle2.transform.localScale = new Vector3(1, 1, 1);
            particle2.transform.position = new Vector3(0, 0, 0);
            particle2.SetActive(false);
            Debug.Log(particle2.name);
            particles.Add(particle2);
        }
        StartCoroutine("GameStart");
    }

    /// <summary>
    /// Turns type 0 to 5 into a colour tag, or the finish tag for the bottom paper. Applies it as
    /// both tag and sprite name and tilts the paper by a few degrees.
    /// </summary>
    GameObject makeColoredPaper(GameObject coloredPaper, int type, int index)
    {
        string paperTag = string.Empty;
        // The int overload gives -1, 0 or 1.
        int orientation = Random.Range(-1, 2);
        switch(type)
        {
            case 0:
                paperTag = BLUE;
            break;
            case 1:
                paperTag = GREEN;
                break;
            case 2:
                paperTag = ORANGE;
                break;
            case 3:
                paperTag = PURPLE;
                break;
            case 4:
                paperTag = RED;
                break;
            case 5:
                paperTag = YELLOW;
                break;
            default:
                paperTag = BLUE;
                break;
        }
        // The top-of-stack test runs first, so with a count of 1 the only paper keeps its colour
        // and there is no finish paper.
        if(index == count -1)
        {
            index = 0;
        }
        else if(index == 0)
        {
            paperTag = FINISH;
        }
        coloredPaper.tag = paperTag;
        coloredPaper.GetComponent<UISprite>().spriteName = paperTag;
        // The tilt is orientation × (index − orientation) degrees, so deeper papers lean more.
        // Index 5 gives 4° for orientation 1 and −6° for −1; the top paper, with its index reset
        // to 0, gets −1° or 0°.
        index = index - orientation;
        coloredPaper.transform.rotation = Quaternion.Euler(0, 0, orientation * index);
        return coloredPaper;
    }

    /// <summary>
    /// Only the first of the three colour presses starts colorPaperCheck, which reads the flags 0.1
    /// s later, so red then blue inside that window counts as purple. A press after the check,
    /// while the paper is still moving, sets its flag, but coloredPaperMove then clears it.
    /// </summary>
    void RedButtonClick()
    {
        if (!isRed && isTimer)
        {
            // Any colour press resets the idle time that drives the push prompt.
            QuiescenceTime = 0.0f;
            isRed = true;
            PlaySound((int)COLOREDPAPERSOUND.BUTTON);
            if(!isYellow && !isBlue)
            StartCoroutine("colorPaperCheck");
        }
    }

    /// <summary>
    /// Same as RedButtonClick for yellow; it starts the check only if neither red nor blue is
    /// already pressed.
    /// </summary>
    void YellowButtonClick()
    {
        if (!isYellow && isTimer)
        {
            QuiescenceTime = 0.0f;
            isYellow = true;
            PlaySound((int)COLOREDPAPERSOUND.BUTTON);
            if(!isRed && !isBlue)
            StartCoroutine("colorPaperCheck");
        }
    }
    /// <summary>
    /// Same as RedButtonClick for blue; it starts the check only if neither red nor yellow is
    /// already pressed.
    /// </summary>
    void BlueButtonClick()
    {
        if (!isBlue && isTimer)
        {
            QuiescenceTime = 0.0f;
            isBlue = true;
            PlaySound((int)COLOREDPAPERSOUND.BUTTON);
            if(!isRed && !isYellow)
            StartCoroutine("colorPaperCheck");
        }
    }

    /// <summary>
    /// Each tap counts finishCount down. With 15, the fifteenth tap shows "x 0" and wins when the
    /// gauge empties; a sixteenth tap shows FAIL and skips the sound, shake and light, and
    /// FinishTime then fails the round.
    /// </summary>
    void FinishButtonClick()
    {
        QuiescenceTime = 0.0f;
        finishCount--;
        if(finishCount < 0)
        {
            finishCountLabel.text = "FAIL";
        }else{
            PlaySound((int)COLOREDPAPERSOUND.FINISH);
            // At this stage the top paper is the finish paper.
            iTween.ShakePosition(coloredPapers[coloredPapers.Count - 1], iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
            if (finishLight != null)
                finishLight.enabled = !finishLight.enabled;
            finishCountLabel.text = "x " + finishCount;
        }
    }

    /// <summary>
    /// Builds the finish button and routes its Button child's UIButtonMessage to FinishButtonClick
    /// on this object. Caches the border, lamp and light sprites, then starts the gauge; the Border
    /// child must exist, because FinishTime reads its fillAmount every frame.
    /// </summary>
    void MakeFinishButton()
    {
        finishCountLabel.enabled = true;
        finishObj = NGUITools.AddChild(panel, finishButtonPrefab);
        finishObj.SetActive(true);
        finishObj.transform.localPosition = new Vector3(0, -400.0f, 100.0f);
        finishObj.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
        UISprite[] spriteList = finishObj.GetComponentsInChildren<UISprite>();

        foreach (UISprite s in spriteList)
        {
            if (s.name == "Button")
            {
                UIButtonMessage buttonMessage = s.GetComponent<UIButtonMessage>();
                buttonMessage.target = gameObject;
                buttonMessage.functionName = "FinishButtonClick";
            }
            else if (s.name == "Border")
            {
                finishBoader = s;
            }
            else if (s.name == "FinishLamp")
            {
                finishLamp = s;
            }
            else if(s.name == "FeverLight")
            {
                finishLight = s;
            }
        }
        StartCoroutine("FinishTime");
    }


    /// <summary>
    /// Waits 0.1 s so presses of several primaries can combine, then turns the pressed flags into
    /// one colour string and compares it with the top paper's tag.
    /// </summary>
    IEnumerator colorPaperCheck()
    {
        Debug.Log("colorPaperCheck");
        yield return new WaitForSeconds(0.1f);
        string currentColor = string.Empty;
        // All three pressed leaves currentColor empty, which matches no tag that makeColoredPaper
        // assigns, so it goes to the miss branch.
        if (isRed && isYellow && isBlue)
        {
        }
        else if (isRed && isYellow)
        {
            currentColor = ORANGE;
        }
        else if (isRed && isBlue)
        {
            currentColor = PURPLE;
        }
        else if (isYellow && isBlue)
        {
            currentColor = GREEN;
        }
        else if (isRed)
        {
            currentColor = RED;
        }
        else if (isYellow)
        {
            currentColor = YELLOW;
        }
        else if (isBlue)
        {
            currentColor = BLUE;
        }
        else
        {
            currentColor = FINISH;
            Destroy(finishObj);
            StartCoroutine("moveSelectScene");
        }
        Debug.Log(currentColor);
        // The top paper is the last element of the list.
        string currentTag = coloredPapers[coloredPapers.Count - 1].tag;
        if (currentColor == currentTag)
        {
            // The combo window is stopped here and restarted by coloredPaperMove once the paper is
            // gone, so the streak cannot lapse during the fly-off animation.
            StopCoroutine("CheckCombo");
            ui.UpdateCombo(++comboCount);
            scoreCount++;
            // Two papers left means the last coloured one plus the finish paper. That match scores
            // at the normal rate even during fever and does not count toward fever.
            if (coloredPapers.Count > 2)
            {
                // feverCount only rises outside fever and stays 10 during it, so fever starts
                // once per streak. Ten correct in a row starts fever, and a wrong answer resets
                // the count.
                if (!isFeverCheck)
                {
                    feverCount++;
                    // Points grow with the streak: the third match in a row adds 300, or 600
                    // during fever.
                    totalScore += (comboCount * 100);
                }
                else
                {
                    totalScore += (comboCount * (100 * feverScore));
                }
                if (feverCount == 10 && !isFeverCheck)
                {
                    Debug.Log("fever start" + feverCount);
                    isFeverCheck = true;
                    StartCoroutine("feverAnimation");
                }
                StartCoroutine("coloredPaperMove");
            }
            else
            {
                totalScore += (comboCount * 100);
                StartCoroutine("coloredPaperMove");
            }
        }
        else
        {
            Debug.Log("Shake()");
            PlaySound((int)COLOREDPAPERSOUND.WRONG_ANSWER);
            // A miss clears the fever streak. Shake then banks the combo bonus and clears the combo.
            feverCount = 0;

            // The paper stays in place; Shake reopens the buttons when it ends.
            StartCoroutine("Shake");
        }
        Debug.Log(currentColor);
    }
    /// <summary>
    /// Banks any open combo, then stores the score, the seconds used and the grade in
    /// UserDataManager. After 5 s it loads ResultScene. Example: with maxSeconds at 30 and 12.5
    /// left, gameTime is 17.5.
    /// </summary>
    IEnumerator moveSelectScene()
    {
        QuiescenceTime = 0.0f;
        scoreCount += GetComboToScore(comboCount);
        Debug.Log("grade : " + GetGrade(scoreCount) + ", " + scoreCount + ", " + isRed);
        
        Singleton<UserDataManager>.Instance.gameScore = this.scoreCount;
        Singleton<UserDataManager>.Instance.gameTime = maxSeconds - seconds;
        Singleton<UserDataManager>.Instance.gameGrade = GetGrade(scoreCount);
        yield return new WaitForSeconds(5.0f);
        StopCoroutine("Particles");
        Application.LoadLevel("ResultScene");
    }

    /// <summary>
    /// Flies the top paper to one of the four diagonal world points (±1, ±1), destroys it and
    /// clears the colour flags. Then it either starts the finish phase or reopens the combo window.
    /// </summary>
    IEnumerator coloredPaperMove()
    {
        float time = 0.0f;
        int randomPos = Random.Range(0, 4);
        float randomX = 0;
        float randomY = 0;
        switch (randomPos)
        {
            case 0:
                randomX = 1;
                randomY = 1;
                break;
            case 1:
                randomX = 1;
                randomY = -1;
                break;
            case 2:
                randomX = -1;
                randomY = 1;
                break;
            case 3:
                randomX = -1;
                randomY = -1;
                break;

        }
        float random = Random.Range(-1, 1);
        if (random < 1 && random > 0)
        {
            random++;
        }
        else if (random > -1 && random < 0)
        {
            random--;
        }
        else if (random == 0)
        {
            random = 1;
        };
        
        targetPos.y = randomX;
        targetPos.x = randomY;
        PlaySound((int)COLOREDPAPERSOUND.SUCCESS);
        PlaySound((int)COLOREDPAPERSOUND.ANSWER);
        // The lerp factor grows by 8 × frame time. Once it reaches 1, Lerp returns targetPos
        // exactly and the loop ends, after about 1/8 s.
        while (targetPos != coloredPapers[coloredPapers.Count - 1].transform.position)
        {
            time = time + Time.deltaTime * 8.0f;
            coloredPapers[coloredPapers.Count - 1].transform.position = Vector3.Lerp(coloredPapers[coloredPapers.Count - 1].transform.position, targetPos, time);
            yield return new WaitForEndOfFrame();
        }
        Destroy(coloredPapers[coloredPapers.Count - 1]);
        coloredPapers.RemoveAt(coloredPapers.Count - 1);
		// Clearing the flags here is what lets the buttons accept the next paper.
		isRed = isYellow = isBlue = false;
        // Only the finish paper is left.
        if (coloredPapers.Count == 1)
        {
            StartCoroutine("redayFinish");
        }
        else {
            StartCoroutine("CheckCombo");
        }
        yield return null;
    }
    /// <summary>
    /// Starts the finish phase. Stops the time sound and the clock, ends fever at once, banks the
    /// combo and hides the slider. After a second it slides the button group down, tweens the
    /// finish banner in and out, and starts finishAnimation.
    /// </summary>
    IEnumerator redayFinish()
    {
        PlayTimeStop();
        // The pending fever invoke is cancelled before FeverEnd is called directly, so FeverEnd
        // does not run a second time during the finish phase.
        CancelInvoke("FeverEnd");
        FeverEnd();
        scoreCount += GetComboToScore(comboCount);
        comboCount = 0;
        
        // Stopping Timer freezes seconds, which moveSelectScene later uses for the time taken.
        StopCoroutine("Timer");
        timeSlider.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        float itemPosOffY = 250f;
        Vector3 endPos = new Vector3(buttonPrefab.transform.localPosition.x, buttonPrefab.transform.localPosition.y - itemPosOffY, 0);
        float time = 0.0f;
        // The lerp factor grows by frame time, so the slide lands exactly on endPos after about
        // one second.
        while (endPos != buttonPrefab.transform.localPosition)
        {
            time = time + Time.deltaTime * 1f;
            buttonPrefab.transform.localPosition = Vector3.Lerp(buttonPrefab.transform.localPosition, endPos, time);
            yield return new WaitForEndOfFrame();
        }
        boardFinish.enabled = true;
        // The effect and then the text (0.2 s later) move to x 0, and both leave for x −7 after
        // 1.2 s. finishAnimation waits 1.8 s, which is past the end of these tweens.
        LeanTween.move(finishEffect.gameObject, new Vector3(0f, 0.6f, 0f), 0.5f).setEase(LeanTweenType.easeInQuint);
        PlaySound((int)COLOREDPAPERSOUND.FINISH_MOVE);

        LeanTween.move(finishText.gameObject, new Vector3(0f, 0.6f, 0f), 0.5f).setEase(LeanTweenType.easeInQuint).setDelay(0.2f);


        LeanTween.move(finishEffect.gameObject, new Vector3(-7f, 0.6f, 0f), 0.5f).setEase(LeanTweenType.easeInQuint).setDelay(1.2f);

        LeanTween.move(finishText.gameObject, new Vector3(-7f, 0.6f, 0f), 0.5f).setEase(LeanTweenType.easeInQuint).setDelay(1.2f);

        isRed = isYellow = isBlue = false;


        StartCoroutine("finishAnimation");
    }

    /// <summary>
    /// Switches to the finish music and builds the finish button. Then blinks the gauge border and
    /// lamp every 0.05 s until isFinish is cleared by a timeout or by the FinishTime result.
    /// </summary>
    IEnumerator finishAnimation()
    {
        yield return new WaitForSeconds(1.8f);
        PlayBGStop();
        PlayFeverBGStop();
        PlayFinishBGSound((int)COLOREDPAPERSOUND.FINISHBG);
        MakeFinishButton();
        finishObj.SetActive(true);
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
            yield return new WaitForSeconds(0.05f);
            if (finishBoader != null)
            {
                finishBoader.spriteName = "finish_guage01";
            }
            if (finishLamp != null)
            {
                finishLamp.enabled = false;
            }
            yield return new WaitForSeconds(0.05f);
        }
        yield return null;
    }

    /// <summary>
    /// Runs from the Invoke five seconds after fever starts, or directly from redayFinish. Restores
    /// the main music, clears fever state so ten more matches can start another fever, stops
    /// feverAnimation and puts the bars, star and effect back to their normal look.
    /// </summary>
    void FeverEnd()
    {
        PlayFeverBGStop();
        PlayBGSound((int)COLOREDPAPERSOUND.BG);
        isFever = false;
        isFeverCheck = false;
        feverCount = 0;
        StopCoroutine("feverAnimation");
        // isFever is left true so that the next feverAnimation loop runs.
        isFever = true;
        star01.spriteName = listStar[0];
        barLeft.spriteName = listBar[(int)FEVERTYPE.NORMAL];
        barRight.spriteName = listBar[(int)FEVERTYPE.NORMAL];
        effectStar.atlas = fever01;

        effectStar.enabled = false;
    }

    /// <summary>
    /// Schedules its own end with Invoke and swaps to the fever music. Then cycles the star, bars
    /// and effect through six 0.1 s frames, 0.6 s per cycle, until FeverEnd stops it or isFever is
    /// cleared.
    /// </summary>
    IEnumerator feverAnimation()
    {
        Invoke("FeverEnd", 5.0f);
        PlayBGStop();
        PlayFeverBGSound((int)COLOREDPAPERSOUND.FEVER);
        effectStar.enabled = true;
        float delayTime = 0.1f;
        while (isFever)
        {
            star01.spriteName = listStar[1];
            barLeft.spriteName = listBar[(int)FEVERTYPE.ONE];
            barRight.spriteName = listBar[(int)FEVERTYPE.ONE];
            effectStar.spriteName = listEffectStar[(int)EFFECTSTARTYPE.ONE];
            effectStar.atlas = fever01;
            yield return new WaitForSeconds(delayTime);
            star01.spriteName = listStar[0];
            barLeft.spriteName = listBar[(int)FEVERTYPE.TWO];
            barRight.spriteName = listBar[(int)FEVERTYPE.TWO];
            effectStar.spriteName = listEffectStar[(int)EFFECTSTARTYPE.TWO];
            yield return new WaitForSeconds(delayTime);
            star01.spriteName = listStar[1];
            barLeft.spriteName = listBar[(int)FEVERTYPE.THREE];
            barRight.spriteName = listBar[(int)FEVERTYPE.THREE];
            effectStar.spriteName = listEffectStar[(int)EFFECTSTARTYPE.THREE];
            yield return new WaitForSeconds(delayTime);
            star01.spriteName = listStar[0];
            barLeft.spriteName = listBar[(int)FEVERTYPE.ONE];
            barRight.spriteName = listBar[(int)FEVERTYPE.ONE];
            // The last three effect frames come from the second atlas; the first frame of the next
            // cycle switches back to fever01.
            effectStar.atlas = fever02;
            effectStar.spriteName = listEffectStar[(int)EFFECTSTARTYPE.FOUR];
            yield return new WaitForSeconds(delayTime);
            star01.spriteName = listStar[1];
            barLeft.spriteName = listBar[(int)FEVERTYPE.TWO];
            barRight.spriteName = listBar[(int)FEVERTYPE.TWO];
            effectStar.spriteName = listEffectStar[(int)EFFECTSTARTYPE.FIVE];
            yield return new WaitForSeconds(delayTime);
            star01.spriteName = listStar[0];
            barLeft.spriteName = listBar[(int)FEVERTYPE.THREE];
            barRight.spriteName = listBar[(int)FEVERTYPE.THREE];
            effectStar.spriteName = listEffectStar[(int)EFFECTSTARTYPE.SIX];
            yield return new WaitForSeconds(delayTime);
        }
        yield return null;
    }



    /// <summary>
    /// Handles a miss: stops the combo window, takes a second off the clock, vibrates and jitters
    /// the camera for duration seconds, then banks and clears the combo and reopens the buttons.
    /// </summary>
    IEnumerator Shake()
    {
        StopCoroutine("CheckCombo");
        seconds -= 1;
        float elapsed = 0.0f;
        Singleton<UserDataManager>.Instance.Vibration();
        Vector3 originalCamPos = nguiCam.transform.position;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / duration;
            // The damper stays at 1 for the first 75% of the shake, then falls linearly to 0. At
            // 87.5%, 4 × 0.875 − 3 = 0.5, so the damper is 0.5.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
            // x and y are random between −1 and 1 and are scaled by magnitude × damper, so the
            // camera moves at most 0.1 units.
            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;
            nguiCam.transform.position = new Vector3(x, y, originalCamPos.z);
            yield return null;
        }
        nguiCam.transform.position = new Vector3(0, 0, 0);
        // The streak is banked as a bonus before it resets.
        scoreCount += GetComboToScore(comboCount);
        comboCount = 0;
        feverCount = 0;
        isRed = isYellow = isBlue = false;
    }

    /// <summary>
    /// Runs once per frame while isTimer is set. Handles the timeout, colours the bar by the time
    /// left, manages the idle prompt and drains seconds into the slider.
    /// </summary>
    IEnumerator Timer()
    {
        while (isTimer)
        {
            // At or below 0.02 s the round ends as a timeout. All three flags are set to lock the
            // buttons, the finish and fever loops are ended, and the score and combo are zeroed,
            // so the stored score is 0 and the grade is whatever GetGrade gives for 0.
            if (seconds <= 0.02)
            {
                PlayTimeStop();
                seconds = 0;
                timeSlider.sliderValue = 0.0f;
                isTimer = false;
                isFinish = false;
                isFever = false;
                isFeverCheck = false;
                isBlue = isRed = isYellow = true;
                ui.UpdateMessage("Time Out");
                scoreCount = 0;
                comboCount = 0;
                StartCoroutine("moveSelectScene");
                break;
            }
            // Between 5 and 20 seconds the bar turns yellow. Below 5 it turns red, the time sound
            // plays and timeObj shakes every frame.
            if (seconds < 20 && seconds > 5)
            {
                timeSlider.foregroundWidget.color = Color.yellow;
            }
            if (seconds < 5)
            {
                PlayTimeSound((int)COLOREDPAPERSOUND.TIME);
                iTween.ShakePosition(timeObj, iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
                timeSlider.foregroundWidget.color = new Color(255f, 0f, 0f, 1f);
            }
            // After five idle seconds the prompt starts pulsing once. A press resets
            // QuiescenceTime, and the next frame under five seconds hides the prompt, stops the
            // pulse and restores its scale.
            if (QuiescenceTime > 5f && !isQuiescence)
            {
                Debug.Log("push");
                isQuiescence = true;
                push.enabled = true;
                StartCoroutine("PushEffect");
            }else if(QuiescenceTime < 5f){
                Debug.Log("push off");
                isQuiescence = false;
                push.enabled = false;
                StopCoroutine("PushEffect");
                push.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            QuiescenceTime += Time.deltaTime;
            seconds -= Time.deltaTime;
            seconds = Mathf.Abs(seconds);
            // Example: 15 of 30 seconds left shows a half-full bar.
            timeSlider.sliderValue = seconds / maxSeconds;
            yield return null;
            
        }
        yield return null;
    }

    /// <summary>
    /// Drains the finish gauge at 0.3 per second, about 3.3 s from full. Below 0.3, about 2.3 s in,
    /// FinishEffect starts flashing the background. At exactly 0 the button is removed, and the
    /// result depends on finishCount alone.
    /// </summary>
    IEnumerator FinishTime()
    {
        while (isFinishTimer)
        {
            if (finishBoader.fillAmount == 0.0f)
            {
                isFinishTimer = false;
                isRight = false;
                StopCoroutine("FinishEffect");
                Destroy(finishObj);
                // Success needs exactly 0; too few taps, or a negative count from extra taps,
                // fails the round.
                if (finishCount == 0)
                {
                    gamebg.color = Color.white;
                    ui.UpdateMessage("FINISH SUCCESS");
                    // Removes the finish paper, so the stack is empty.
                    Destroy(coloredPapers[coloredPapers.Count - 1]);
                    coloredPapers.RemoveAt(coloredPapers.Count - 1);
                    isBlue = isRed = isYellow = true;

                    frog.enabled = true;
                    frogHand.enabled = true;
                    isTimer = false;
                    isFinish = false;
                    isFever = false;
                    isFeverCheck = false;
                    PlaySound((int)COLOREDPAPERSOUND.FINISH_SUCCESS);
                    // Clearing isFinish alone would end the blink loop only after its current
                    // wait, so the coroutine is stopped here at once.
                    StopCoroutine("finishAnimation");
                    StartCoroutine("frogAnimation");
                }
                else
                {
                    ui.UpdateMessage("FINISH FAIL");
                    gamebg.color = Color.red;
                    isTimer = false;
                    isFinish = false;
                    isFever = false;
                    isFeverCheck = false;
                    PlaySound((int)COLOREDPAPERSOUND.FINISH_FAIL);
                    StartCoroutine("moveSelectScene");
                }
                break;
            }
            finishBoader.fillAmount -= 0.3f * Time.deltaTime;
            if(finishBoader.fillAmount < 0.3 && !isRight){
                isRight = true;
                StartCoroutine("FinishEffect");
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Flashes the background red and white every 0.05 s while isRight is set. FinishTime clears
    /// isRight, stops this coroutine and then sets the final colour.
    /// </summary>
    IEnumerator FinishEffect()
    {
        while(isRight){
            gamebg.color = Color.red;
            yield return new WaitForSeconds(0.05f);
            gamebg.color = Color.white;
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Plays the success frog: sprite frames, the hand turned 15°, then two lerped jumps to world
    /// (−0.3, 0.3) and (−1, 1). Each jump ends when the lerp factor, growing at 2 per second,
    /// reaches 1 after about 0.5 s. Then it hides the hand, starts the particle loop and moves on
    /// to the results.
    /// </summary>
    IEnumerator frogAnimation()
    {
        yield return new WaitForSeconds(0.1f);
        frog.spriteName = "frog02";
        frogHand.transform.localRotation = Quaternion.Euler(0f, 0f, 15f);
        yield return new WaitForSeconds(0.1f);
        frog.spriteName = "frog03";
        float time = 0.0f;
        targetPos.y = 0.3f;
        targetPos.x = -0.3f;
        PlaySound((int)COLOREDPAPERSOUND.FAIL);
        
        while (targetPos != frog.transform.position)
        {
            time = time + Time.deltaTime * 2.0f;
            frog.transform.position = Vector3.Lerp(frog.transform.position, targetPos, time);
            yield return new WaitForEndOfFrame();
        }
        frog.spriteName = "frog01";
        yield return new WaitForSeconds(0.1f);
        frog.spriteName = "frog02";
        frogHand.transform.localRotation = Quaternion.Euler(0f, 0f, 15f);
        yield return new WaitForSeconds(0.1f);
        frog.spriteName = "frog03";
        time = 0.0f;
        PlaySound((int)COLOREDPAPERSOUND.FAIL);
        targetPos.y = 1f;
        targetPos.x = -1f;
        while (targetPos != frog.transform.position)
        {
            time = time + Time.deltaTime * 2.0f;
            frog.transform.position = Vector3.Lerp(frog.transform.position, targetPos, time);
            yield return new WaitForEndOfFrame();
        }
        frogHand.enabled = false;
        StartCoroutine("Particles");
        StartCoroutine("moveSelectScene");
    }

    /// <summary>
    /// Combo window: if no new match restarts it within comboTime, the bonus is banked and
    /// comboCount resets. colorPaperCheck and Shake stop it by name.
    /// </summary>
    IEnumerator CheckCombo()
    {
        float time = 0.0f;
        isCombo = true;
        while (isCombo)
        {
            if (comboTime < time)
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
    /// Each audio helper takes a COLOREDPAPERSOUND value as its index into
    /// sceneAudioController.AudioDatas.
    /// </summary>
    void PlaySound(int index)
    {
        sceneAudioController.PlayOneShot(sceneAudioController.AudioDatas[index].clip);
    }

    void PlayBGSound(int index)
    {
        sceneAudioController.MainBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
    }

	void PlayBGStop(){
		sceneAudioController.MainBgStop();
	}



    /// <summary>
    /// Fever music has its own channel, which FeverEnd and finishAnimation stop.
    /// </summary>
    void PlayFeverBGSound(int index)
    {
        sceneAudioController.FeverBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
    }

    void PlayFeverBGStop()
    {
        sceneAudioController.FeverBgStop();
    }
    void PlayFinishBGSound(int index){
		sceneAudioController.FinishBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
	}

	void PlayFinishBGStop(){
		sceneAudioController.FinishBgStop();

	}


    /// <summary>
    /// Called every Timer frame while fewer than five seconds remain.
    /// </summary>
    void PlayTimeSound(int index)
    {
        sceneAudioController.TimePlayOneShot(sceneAudioController.AudioDatas[index].clip);
    }

    void PlayTimeStop()
    {
        sceneAudioController.TimeStop();
    }


    

    /// <summary>
    /// Grows the prompt to 1.5× over a second and back over a second, repeating while isQuiescence
    /// is set. Timer stops it and resets the scale.
    /// </summary>
    IEnumerator PushEffect()
    {
        while (isQuiescence)
        {
            LeanTween.scale(push.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.0f);
            yield return new WaitForSeconds(1.0f);
            LeanTween.scale(push.gameObject, new Vector3(1.0f, 1.0f, 1.0f), 1.0f);
            yield return new WaitForSeconds(1.0f);
        }
    }
    #region 점수 산정 관련 메서드

    /// <summary>
    /// Checks score against gradeMinScores from the highest grade down. With thresholds 20, 16, 12,
    /// 8, 4, 1, a score of 13 gives B and 0 gives F. All six entries are needed whenever a score
    /// falls below the first five.
    /// </summary>
    public string GetGrade(float score)
    {
        if (score >= gradeMinScores[0])
        {
            return "S";
        }
        else if (score >= gradeMinScores[1])
        {
            return "A";
        }
        else if (score >= gradeMinScores[2])
        {
            return "B";
        }
        else if (score >= gradeMinScores[3])
        {
            return "C";
        }
        else if (score >= gradeMinScores[4])
        {
            return "D";
        }
        else if (score >= gradeMinScores[5])
        {
            return "E";
        }
        else
        {
            return "F";
        }
    }

    /// <summary>
    /// Converts a finished streak into bonus points by groups of four. Combos 0–3 give 0, 4–7 give
    /// 1, 8–11 give 2, 12–15 give 4, and so on up to 19 for 32–35. For example, 13 / 4 = 3, which
    /// gives 4.
    /// </summary>
    private int GetComboToScore(int comboCount)
    {
        int score = 0;
        switch (comboCount / 4)
        {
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
        // A streak of exactly 40 gives 25, whatever the group table gives.
        if (comboCount == 40)
        {
            score = 25;
        }
        return score;
    }

    #endregion

}
