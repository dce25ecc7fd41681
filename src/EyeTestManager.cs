/*
 * Runs a timed vision-chart minigame. A scrolling column of rotated symbols is answered with three
 * colour buttons, mapped to left, center and right. Start builds the chart, the fever graphics and
 * a particle pool, then GameStart launches Timer, which drives the countdown and the idle hint. A
 * correct press goes through visionImageCheck into moveVisionItem and moveHand, which score it,
 * may start fever and then hand off to CheckCombo or, after the last item, to redayFinish; a wrong
 * press runs Shake. In the finish stage the player stops a spinning mark, CheckFinish compares it
 * with a target angle, and moveSelectScene saves score, time and grade to UserDataManager before
 * loading the result scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EyeTestManager : MonoBehaviour
{
	public UISprite finishEffect;
	public UISprite finishText;
	public UISprite boardFinish;
	public GameObject timeObj;
    public GameUiManager ui;
    public SpriteRenderer gamebg;
    public UISprite push;
    /// <summary>
    /// isQuiescence is set while the idle hint is showing. QuiescenceTime counts seconds since the
    /// last press, and Timer shows the hint once it passes 5.
    /// </summary>
    private bool isQuiescence;
    private float QuiescenceTime;
    /// <summary>
    /// Sprite names cycled by feverAnimation and restored by FeverEnd; the fourth entry of listBar
    /// is the normal-mode bar.
    /// </summary>
    private List<string> listStar = new List<string>();
    private List<string> listBar = new List<string>();
    private List<string> listEffectStar = new List<string>();
    public UISceneAudioController sceneAudioController;
    /// <summary>
    /// Each value is used directly as an index into sceneAudioController.AudioDatas, so that list
    /// must hold its clips in this order.
    /// </summary>
    private enum EYETESTSOUND
    {
        BUTTON = 0,
        FINISH = 1,
        FINGER = 2,
        SUCCESS = 3,
        WRONG_ANSWER = 4,
        BG = 5,
        FEVER = 6,
        FINISHBG = 7,
        FINISH_SUCCESS = 8,
        FINISH_FAIL = 9,
        FINISH_LOOP = 10,
        FINISH_MOVE = 11,
        TIME = 12
    }

    //particle
    public GameObject particle;
    public GameObject particlePanel;
    /// <summary>
    /// Pool filled in Init with five instances; Particles reads indexes 0 to 4 directly, so it
    /// needs all five.
    /// </summary>
    private List<GameObject> particles = new List<GameObject>();

    //NGUI panel
    public GameObject gamePanel;

    //NGUI Obj
    public GameObject nguiBgPrefab;
    private GameObject nguiBg;

    //2D Sprite Obj
    public Sprite numberBgSprite;

    //number Bg 
    private GameObject numberBgObj;

    //Fever
    private UISprite barRight;
    private UISprite barLeft;
    private UISprite effectStar;
    private UISprite star01;
    private UISprite star02;
    private UISprite finishLight;
    private UIAtlas fever01;
    private UIAtlas fever02;

    //Fever Check
    private bool isFever = true;

    //Combo Check
    private bool isCombo;
    /// <summary>
    /// comboCount counts consecutive correct answers. It is turned into bonus points by
    /// GetComboToScore and zeroed on a combo timeout in CheckCombo, on a wrong answer and at the
    /// finish.
    /// </summary>
    private int comboCount = 0;
    public int count = 50;
    private float comboTime = 1.0f;
    private int comboToScoreCount = 0;

    //Score info
    public int itemScore = 100;
    /// <summary>
    /// feverCount counts correct answers outside fever and is reset by a wrong answer or by
    /// FeverEnd. feverScore multiplies only totalScore; during fever, scoreCount gains a fixed 2
    /// per answer.
    /// </summary>
    public int feverCount = 0;
    public int feverScore = 2;
    private bool isFeverCheck;
    

    //Grade info
    public float[] gradeMinScores;

    //game timer
    public float seconds = 30f;
    private bool isTimer = false;
    public UISlider timeSlider;
    public float maxSeconds = 30f;

    //Button Click Chek
    private bool isRed = false;
    private bool isYellow = false;
    private bool isBlue = false;

	//finish obj
	public GameObject finishButtonPrefab;
	private GameObject finishObj;
	private UISprite finishBoader;
	private UISprite finishLamp;
	public GameObject finishItemObj;
	public GameObject finishTargetObj;
	public GameObject finishRotateObj;
	/// <summary>
	/// isFinishTimer keeps FinishTime draining the gauge. isFinish stays true until the finish
	/// button is pressed or time runs out, and the blink and rotation loops run only while it
	/// holds.
	/// </summary>
	private bool isFinishTimer = true;
	private bool isFinish = true;
	public float finishSeconds = 3f;
	public float finishMaxSeceonds = 3f;

    //score obj
    public UILabel scoreLabel;
    private UISprite scoreBg;
    /// <summary>
    /// totalScore is the displayed score, built from combo multiples of itemScore. scoreCount is a
    /// separate count used for the grade and saved as the result.
    /// </summary>
    private int totalScore;
    private int scoreCount;
	
    //vision obj
    public GameObject visionItemPrefab;
    public UISprite hand;
	public GameObject visionItemPanel;

	private List<GameObject> visionItems = new List<GameObject> ();
    private int gameLevel;
    /// <summary>
    /// Index of the item the player must answer next; it advances only on a correct answer.
    /// </summary>
    private int currentItemIndex = 0;
	/// <summary>
	/// Running y position used while laying the chart out downward from -20. visionNum is the
	/// running label value, growing by 0.1 per item.
	/// </summary>
	private float visionItemPosY = -20f;
	private float visionNum = 0f;
    /// <summary>
    /// Resting point of the hand after InitVisionItems; moveHand returns to it plus a per-group
    /// offset.
    /// </summary>
    private Vector3 handPosition = new Vector3(0f, 0f, 0f);
	

	public GameObject buttonPrefab;
	/// <summary>
	/// Current rotation of the finish mark in degrees, from 0 to 360, shared by FinishMarkRotate
	/// and CheckFinish.
	/// </summary>
	private float angle = 0.0f;

    //Shake
    private static float duration = 0.2f;
    /// <summary>
    /// magnitude scales the random offsets, and duration gives the length in seconds, of the panel
    /// shake run by Shake.
    /// </summary>
    private static float magnitude = 0.1f;

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so item types are 0, 1 or 2.
    /// </summary>
    private static int VISION_ITEM_TYPE = 3;
    private static string LEFT = "left";
    private static string CENTER = "center";
    private static string RIGHT = "right";

    void Awake()
    {
        ui = GetComponent<GameUiManager>();
    }

    void Start()
    {
        // Forces a 720 by 1280 full-screen resolution before the scene is built.
        Screen.SetResolution(720, 1280, true);
        Init();
        PlayBGSound((int)EYETESTSOUND.BG);
    }

    /// <summary>
    /// Waits half a second, shows the start message, then after one more second enables the
    /// countdown. Button presses are ignored until isTimer is true.
    /// </summary>
    IEnumerator GameStart()
    {

        yield return new WaitForSeconds(0.5f);
        ui.UpdateGameStart("GAME START");
        yield return new WaitForSeconds(1f);
        isTimer = true;
        StartCoroutine("Timer");
    }

    // Update is called once per frame
    void Update()
    {
        // The Android back key leaves for the menu scene of the current game mode; nothing is
        // written to UserDataManager on this path.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                int gameMode = UserDataManager.Instance.GetGameMode();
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

    void Init()
    {
        // InitBg has to run before InitFever, which searches the background instance it creates
        // for the fever and score sprites.
        InitBg();
        InitFever();
        InitVisionItems();
        //particle
        for (int i = 0; i < 5; i++)
        {
            // Builds one of five hidden particle objects, used by Particles after a successful
            // finish.
            GameObject element = NGUITools.AddChild(particlePanel, particle);
            element.transform.parent = this.particlePanel.transform;
            element.transform.localScale = new Vector3(1, 1, 1);
            element.transform.position = new Vector3(0, 0, 0);
            element.SetActive(false);
            Debug.Log(element.name);
            particles.Add(element);
        }
        StartCoroutine("GameStart");
    }


    /// <summary>
    /// Loops over the five pooled effects, placing each at a random point inside its own fixed
    /// region, playing it and stopping it after a short wait, so one cycle lasts about 0.6 seconds.
    /// CheckFinish starts it on success, and moveSelectScene stops it just before the scene
    /// changes.
    /// </summary>
    IEnumerator Particles()
    {
        while (true)
        {
            particles[0].transform.localPosition = new Vector3(Random.Range(-100f, -200f), Random.Range(50f, 150f), 0);
            particles[0].SetActive(true);
            particles[0].GetComponent<ParticleSystem>().Play();

            yield return new WaitForSeconds(0.1f);

            particles[0].GetComponent<ParticleSystem>().Stop();

            particles[1].transform.localPosition = new Vector3(Random.Range(-100f, -200f), Random.Range(380f, 480f), 0);
            particles[1].SetActive(true);
            particles[1].GetComponent<ParticleSystem>().Play();

            yield return new WaitForSeconds(0.2f);

            particles[1].GetComponent<ParticleSystem>().Stop();

            particles[2].transform.localPosition = new Vector3(Random.Range(100f, 200f), Random.Range(370f, 480f), 0);
            particles[2].SetActive(true);
            particles[2].GetComponent<ParticleSystem>().Play();

            yield return new WaitForSeconds(0.1f);

            particles[2].GetComponent<ParticleSystem>().Stop();

            particles[3].transform.localPosition = new Vector3(Random.Range(150f, 280f), Random.Range(50f, 150f), 0);
            particles[3].SetActive(true);
            particles[3].GetComponent<ParticleSystem>().Play();

            yield return new WaitForSeconds(0.1f);

            particles[3].GetComponent<ParticleSystem>().Stop();

            particles[4].transform.localPosition = new Vector3(Random.Range(50f, 150f), Random.Range(370f, 480f), 0);
            particles[4].SetActive(true);
            particles[4].GetComponent<ParticleSystem>().Play();

            yield return new WaitForSeconds(0.1f);

            particles[4].GetComponent<ParticleSystem>().Stop();
        }
    }



    void InitVisionItems()
    {
        // Shrinks the hand to 30 percent and stores its start point as the base that moveHand
        // returns to.
        hand.transform.localScale = new Vector3(hand.transform.localScale.x * 0.3f, hand.transform.localScale.y * 0.3f, 0.0f);
        hand.transform.localPosition = new Vector3(-100f, 150f, 0f);
        handPosition = new Vector3(hand.transform.localPosition.x, hand.transform.localPosition.y, 0f);

		// Creates count items, each with a random orientation. makeVisionItem places every item
		// below the previous one, so they must be built in index order.
		for (int i = 0; i < count; i++)
		{
            GameObject element = NGUITools.AddChild(visionItemPanel, visionItemPrefab);
            element.transform.localScale = new Vector3(1, 1, 1);
			element.transform.position = new Vector3(0, 0, 0);
            int itemType = Random.Range(0, VISION_ITEM_TYPE);
            visionItems.Add(makeVisionItem(element, itemType, i));
		}
		

		// Picks the finish target's angle from the same three orientations, giving 90, 180 or -90
		// degrees around z.
		float angle = 0;
		int j = Random.Range (0, VISION_ITEM_TYPE);
		switch (j) {
			case 0:
				angle = 90;
				break;
			case 1:
				angle = 180;
				break;
			case 2:
				angle = -90;
				break;
			default:
				break;
		}

		this.finishTargetObj.transform.rotation = Quaternion.Euler (0, 0, angle);
    }

    /// <summary>
    /// Sets up one chart item. It rotates the sprite to match the type, tags it with the answer
    /// string that visionImageCheck compares, labels it, shrinks it by group and places it below
    /// the previous item. The tag strings must exist as Unity tags for the assignment to succeed.
    /// </summary>
    GameObject makeVisionItem(GameObject obj, int type, int index)
    {
		string visionType = string.Empty;
		float angle = 0f;
		
        UISprite part = obj.GetComponentInChildren<UISprite>(); 
        Transform imageTr = part.transform;
		
		// Labels run 0.1, 0.2 and so on, shown to one decimal, so the 50th item reads 5.0.
		visionNum = visionNum + 0.1f;

        switch (type)
        {
            case 0:
				visionType = LEFT;
                angle = 90f;
                break;
            case 1:
				visionType = CENTER;
                angle = 180f;
                break;
            case 2:
				visionType = RIGHT;
                angle = -90f;
                break;
            default:
                break;
        }

        obj.GetComponentInChildren<UILabel>().fontSize = 8;
        obj.GetComponentInChildren<UILabel>().text = visionNum.ToString("f1");
        imageTr.tag = visionType;
        imageTr.rotation = Quaternion.Euler(0, 0, angle);

        // Items form groups of five, and each group is 5 percent smaller, since scaleSize equals 1
        // - 0.05 * groupIndex. For index 12, groupIndex is 2 and scaleSize is 0.8 + 0.1 = 0.9; the
        // last group, index 45 to 49, gets 0.55.
        int groupIndex = index / 5;
        float scaleSize = (10 - groupIndex) * 0.1f + 0.05f * groupIndex;
        imageTr.localScale = new Vector3(imageTr.localScale.x * scaleSize, imageTr.localScale.y * scaleSize, 0f);
        

        // The first item stays at -20. Each later one moves down by its scaled sprite height, by
        // an extra 8 at the start of each group, and by 340 times its scale; for index 5 the step
        // is 8 + 323 plus the sprite height.
        if (index != 0)
        {
			visionItemPosY = visionItemPosY - imageTr.transform.localScale.y;
			
			if (index % 5 == 0) 
			{
				visionItemPosY = visionItemPosY - 8f;
			}
			visionItemPosY = visionItemPosY - 340 * scaleSize;

        }

        obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, visionItemPosY, 0f);

        return obj;

    }
    
    void InitBg()
    {
        // Adds the background prefab under gamePanel, plus a separate SpriteRenderer object for
        // numberBgSprite that redayFinish hides later. The background's label is switched off.
        nguiBg = NGUITools.AddChild(gamePanel, nguiBgPrefab);

        numberBgObj = new GameObject("NumberBgObj");
        numberBgObj.transform.localPosition = new Vector3(-2.5f, 0, 0);
        numberBgObj.transform.localScale = new Vector3(1, 1, 0f);
        numberBgObj.AddComponent<SpriteRenderer>();
        numberBgObj.GetComponent<SpriteRenderer>().sprite = numberBgSprite;

        UILabel nguiBgLabel = nguiBg.GetComponentInChildren<UILabel>();
        nguiBgLabel.enabled = false;
    }

    void InitFever()
    {

        // As feverAnimation uses them, the first three listEffectStar names belong to the fever01
        // atlas and the last three to fever02.
        listStar.Add("star_01"); listStar.Add("star_02");
        listBar.Add("guide_fever_01"); listBar.Add("guide_fever_02"); listBar.Add("guide_fever_03"); listBar.Add("guide_normal");
        listEffectStar.Add("fever_01"); listEffectStar.Add("fever_02"); listEffectStar.Add("fever_03");
        listEffectStar.Add("fever_04"); listEffectStar.Add("fever_05"); listEffectStar.Add("fever_06");

        // Sprites are found by name, so a renamed child in the prefab leaves its field null, and
        // the later spriteName and enabled assignments then throw.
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

        // Both fever atlases are loaded from Resources paths, so they must sit under a Resources
        // folder at these paths.
        fever01 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_00", typeof(UIAtlas)) as UIAtlas;
        fever02 = Resources.Load("Images/2D_Images/common/Common_Fever_Effect_01", typeof(UIAtlas)) as UIAtlas;
    }

    /// <summary>
    /// Instantiates the finish button and wires its Button child through UIButtonMessage to call
    /// FinishButtonClick on this object. It keeps the border, lamp and light sprites for the blink
    /// and the gauge, and starts FinishTime to drain the gauge.
    /// </summary>
    void MakeFinishButton()
    {
        finishObj = NGUITools.AddChild(gamePanel, finishButtonPrefab);
        finishObj.SetActive(true);
        finishObj.transform.localPosition = new Vector3(0, -400, 100);
        finishObj.transform.localScale = new Vector3(0.8f, 0.8f, 1f);

        UISprite[] sprites = finishObj.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {

            if (sprite.name == "Button")
            {
                UIButtonMessage btnMessage = sprite.GetComponent<UIButtonMessage>();
                btnMessage.target = gameObject;
                btnMessage.functionName = "FinishButtonClick";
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

        StartCoroutine("FinishTime");
    }

    void RedButtonClick()
    {
        // Only one press per colour is accepted while the timer runs, and a right answer locks all
        // three. moveHand or Shake clears the flags when that press has been handled.
        if (!isRed && isTimer)
        {
            // Any press zeroes the idle counter, which hides the push hint on Timer's next frame.
            QuiescenceTime = 0;
            isRed = true;
            PlaySound((int)EYETESTSOUND.BUTTON);
            visionImageCheck(LEFT);
        }
    }

    void YellowButtonClick()
    { 
        if (!isYellow && isTimer)
        {
            QuiescenceTime = 0;
            isYellow = true;
            PlaySound((int)EYETESTSOUND.BUTTON);
            visionImageCheck(CENTER);
        }
    }

    void BlueButtonClick()
    {
        if (!isBlue && isTimer)
        {
            QuiescenceTime = 0;
            isBlue = true;
            PlaySound((int)EYETESTSOUND.BUTTON);
            visionImageCheck(RIGHT);
        }
    }

    /// <summary>
    /// Clearing isFinish stops the blink and rotation loops and marks the stop as a player press,
    /// which CheckFinish requires for success. angle keeps the value at which the rotation stopped
    /// for the comparison.
    /// </summary>
    void FinishButtonClick()
    {
        QuiescenceTime = 0;
        this.isTimer = false;
        this.isFinish = false;
        StopCoroutine("FinishMarkRotate");
        this.isFever = false;
        this.hand.enabled = false;
        PlaySound((int)EYETESTSOUND.FINISH);
        CheckFinish();
    }

    /// <summary>
    /// Banks any combo still running, then saves the score, the time used (maxSeconds - seconds)
    /// and the grade, and waits 4.5 seconds while the message and effects stay on screen. On
    /// time-out, scoreCount and comboCount are zeroed first, so the saved score is 0.
    /// </summary>
    IEnumerator moveSelectScene()
    {
        QuiescenceTime = 0;
        scoreCount += GetComboToScore(comboCount);
        Debug.Log("grade : " + GetGrade(scoreCount) + ", " + scoreCount + ", " + isRed);
        UserDataManager.Instance.gameScore = scoreCount;
        UserDataManager.Instance.gameTime = maxSeconds - seconds;
        UserDataManager.Instance.gameGrade = GetGrade(scoreCount);
        yield return new WaitForSeconds(4.5f);
        StopCoroutine("Particles");
        Application.LoadLevel("ResultScene");
    }

    /// <summary>
    /// Compares the pressed direction with the tag of the item at currentItemIndex. On a match it
    /// stops the combo timeout, adds 1 to scoreCount (or 2 in fever), advances the index and starts
    /// the chart scroll and the hand move with the new index; otherwise it starts Shake. With count
    /// at 50, the flags that stay set after the last answer keep this from indexing past the list.
    /// </summary>
    void visionImageCheck(string type)
    {
        if (type == visionItems[currentItemIndex].GetComponentInChildren<UISprite>().tag)
        {
            StopCoroutine("CheckCombo");
            PlaySound((int)EYETESTSOUND.SUCCESS);
            this.currentItemIndex++;
            if (!isFeverCheck)
            {
                scoreCount++;
            }
            else
            {
                scoreCount += 2;
            }
            // A second colour pressed while the chart and hand move would start a second move.
            isRed = isYellow = isBlue = true;
            if (currentItemIndex == 50)
            {
                isBlue = isYellow = isRed = true;
            }
            StartCoroutine("moveVisionItem", currentItemIndex);
            StartCoroutine("moveHand", currentItemIndex);

        }
        else
        {
            StartCoroutine("Shake");

        }
    }

    /// <summary>
    /// Scrolls the whole panel up by 340 times the group scale of itemIndex, plus 8 at the start of
    /// a group. For itemIndex 5 that is 8 + 340 * 0.95 = 331 units.
    /// </summary>
    IEnumerator moveVisionItem(int itemIndex)
    {
        float itemPosOffY = 0f;
        int groupIndex = itemIndex / 5;
        float scaleSize = (10 - groupIndex) * 0.1f + 0.05f * groupIndex;

        if (itemIndex % 5 == 0)
        {
            itemPosOffY = 8f;
        }
        itemPosOffY = itemPosOffY + 340f * scaleSize;

        Vector3 endPos = new Vector3(visionItemPanel.transform.localPosition.x, visionItemPanel.transform.localPosition.y + itemPosOffY, 0f);

        float time = 0f;
        // time grows by 12 per second, so t reaches 1 after about 1/12 of a second; Lerp clamps t
        // there and returns endPos exactly, which ends the loop. Until then each step lerps from
        // the current position, so the motion eases out.
        while (endPos != visionItemPanel.transform.localPosition)
        {
            time += Time.deltaTime * 12;
            visionItemPanel.transform.localPosition = Vector3.Lerp(visionItemPanel.transform.localPosition, endPos, time);
            yield return new WaitForEndOfFrame();
        }

        // Destroys the item just answered. The list keeps its slot, so indices stay aligned with
        // currentItemIndex.
        Destroy(visionItems[this.currentItemIndex - 1]);

    }

    /// <summary>
    /// Counts the combo, moves the hand up and left, then back to its base plus 4 units per group
    /// on both axes. It then adds this answer's score, may start fever, releases the colour locks
    /// and starts either the finish or the combo timeout. For a third correct answer in a row with
    /// itemScore 100, totalScore grows by 300, or by 600 in fever with feverScore 2.
    /// </summary>
    IEnumerator moveHand(int itemIndex)
    {
        PlaySound((int)EYETESTSOUND.FINGER);
        this.comboCount++;
        ui.UpdateCombo(comboCount);
        float handPosOffX = 0f;
        float handPosOffY = 0f;

        //위치변경
        int groupIndex = itemIndex / 5;
        handPosOffX = 4f * groupIndex;
        handPosOffY = 4f * groupIndex;

        Vector3 endPos = new Vector3(hand.transform.localPosition.x - 20, hand.transform.localPosition.y + 40f, 0f);
        float time = 0f;

        while (endPos != hand.transform.localPosition)
        {
            time += Time.deltaTime * 12;
            hand.transform.localPosition = Vector3.Lerp(hand.transform.localPosition, endPos, time);
            yield return new WaitForEndOfFrame();
        }
		
		if (gameLevel == 4 && this.currentItemIndex == 10) {
			handPosOffY = handPosOffY + 20f;
		}
		
        // time carries over from the first loop, where it already reached 1 or more, so this
        // return lands on nextHandPosition in its first frame.
        Vector3 nextHandPosition = new Vector3(handPosition.x + handPosOffX, handPosition.y + handPosOffY, 0f);
        while (nextHandPosition != hand.transform.localPosition)
        {
            time += Time.deltaTime * 12;
            hand.transform.localPosition = Vector3.Lerp(hand.transform.localPosition, nextHandPosition, time);
            yield return new WaitForEndOfFrame();
        }

        if(!isFeverCheck)
        {
            this.feverCount++;
            totalScore += (this.comboCount * this.itemScore);
        }
        else
        {
            totalScore += (this.comboCount * this.itemScore * this.feverScore);
        }

        // Fever starts on the tenth counted answer, except when that answer is the last one.
        if (!isFeverCheck && this.feverCount == 10 && currentItemIndex != 50)
        {
            isFeverCheck = true;
            StartCoroutine("feverAnimation");
        }

        this.scoreLabel.text = totalScore + string.Empty;
        // The colour flags stay set from the button press until here. This blocks further presses
        // while the chart and hand are still moving, and for good after the 50th answer.
        this.isRed = this.isYellow = this.isBlue = currentItemIndex == 50;
        if (currentItemIndex == 50)
        {
            StartCoroutine("redayFinish");
        }
        else
        {
            Debug.Log("whay?");
            StartCoroutine("CheckCombo");
        }
    }

    /// <summary>
    /// Ends any running fever at once, without waiting for its Invoke, and banks the combo. It
    /// hides the timer bar, number background and hand and stops Timer, so seconds keeps the time
    /// left for the result. After a second it slides buttonPrefab down 250 units with t rising by
    /// one per second, plays the finish banner in and out, and 2.5 seconds later starts the
    /// spinning mark and finishAnimation.
    /// </summary>
    IEnumerator redayFinish()
    {
        CancelInvoke("FeverEnd");
        FeverEnd();
        PlayTimeStop();
        scoreCount += GetComboToScore(comboCount);
        comboCount = 0;
        finishItemObj.SetActive(true);
        timeSlider.gameObject.SetActive(false);
        numberBgObj.SetActive(false);
        this.hand.enabled = false;
        StopCoroutine("Timer");
        yield return new WaitForSeconds(1f);
		
		float itemPosOffY = 250f;       
        Vector3 endPos = new Vector3(buttonPrefab.transform.localPosition.x, buttonPrefab.transform.localPosition.y - itemPosOffY, 0f);

        float time = 0f;
        while (endPos != buttonPrefab.transform.localPosition)
        {
            time += Time.deltaTime * 1;
            buttonPrefab.transform.localPosition = Vector3.Lerp(buttonPrefab.transform.localPosition, endPos, time);
            yield return new WaitForEndOfFrame();
        }
        
        boardFinish.enabled = true;
        visionItemPanel.transform.localPosition = new Vector3(0,100,0);
        // Each banner tween lasts 0.5 seconds: effect and text move to x 0, starting at 0 and 0.2
        // seconds, then both leave for x -7 at 1.2 seconds.
        LeanTween.move(finishEffect.gameObject, new Vector3(0, 0.6f, 0), 0.5f).setEase(LeanTweenType.easeInQuint);
        PlaySound((int)EYETESTSOUND.FINISH_MOVE);
        LeanTween.move(finishText.gameObject, new Vector3(0, 0.6f, 0), 0.5f).setEase(LeanTweenType.easeInQuint).setDelay(0.2f);
        LeanTween.move(finishEffect.gameObject, new Vector3(-7, 0.6f, 0), 0.5f).setEase(LeanTweenType.easeInQuint).setDelay(1.2f);
        LeanTween.move(finishText.gameObject, new Vector3(-7, 0.6f, 0), 0.5f).setEase(LeanTweenType.easeInQuint).setDelay(1.2f);
        
        yield return new WaitForSeconds(2.5f);
        PlaySound((int)EYETESTSOUND.FINISH_LOOP);
        StartCoroutine("FinishMarkRotate");
        StartCoroutine("finishAnimation");
    }

    /// <summary>
    /// Builds the finish button and switches from main or fever music to the finish loop. It then
    /// blinks the gauge border, lamp and light every 0.05 seconds until isFinish is cleared; each
    /// sprite is checked for null before use.
    /// </summary>
    IEnumerator finishAnimation()
    {
        MakeFinishButton();
        
		PlayBGStop();
        PlayFeverBGStop();
        PlayFinishBGSound((int)EYETESTSOUND.FINISHBG);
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
    /// Returns to normal mode by clearing the fever score flag and counter, swapping the music
    /// back, stopping feverAnimation and resetting its sprites. isFever is cleared and then set
    /// again, so a later fever can run its loop; the running loop is halted by StopCoroutine.
    /// </summary>
    private void FeverEnd()
    {
        isFever = false;
        isFeverCheck = false;
        PlayFeverBGStop();
        PlayBGSound((int)EYETESTSOUND.BG);
        this.feverCount = 0;
        StopCoroutine("feverAnimation");
        isFever = true;
        star01.spriteName = listStar[0];
        barLeft.spriteName = listBar[3];
        barRight.spriteName = listBar[3];
        effectStar.atlas = fever01;
        effectStar.enabled = false;
    }

    /// <summary>
    /// Schedules FeverEnd after five seconds and switches to fever music. It then cycles six frames
    /// of 0.1 seconds, moving the effect atlas to fever02 on the fourth frame and back to fever01
    /// on the first, until isFever goes false or FeverEnd stops it.
    /// </summary>
    IEnumerator feverAnimation()
    {
        this.Invoke("FeverEnd", 5.0f);
        PlayBGStop();
        PlayFeverBGSound((int)EYETESTSOUND.FEVER);
        effectStar.enabled = true;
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

    /// <summary>
    /// Handles a wrong answer. It cancels the combo timeout, takes one second off the clock,
    /// vibrates and shakes gamePanel for duration seconds. Then it puts the panel back at the
    /// origin, banks and clears the combo and fever counter and unlocks the buttons. The press
    /// locked only its own colour, so the other two buttons stay usable during the shake.
    /// </summary>
    IEnumerator Shake()
    {
        StopCoroutine("CheckCombo");
        seconds--;
        float elapsed = 0.0f;
        UserDataManager.Instance.Vibration();
        PlaySound((int)EYETESTSOUND.WRONG_ANSWER);

        Vector3 originalCamPos = gamePanel.transform.position;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            // damper stays 1 for the first three quarters of the shake and then falls to 0. At
            // 87.5 percent, 4 * 0.875 - 3 = 0.5, so each offset is at most 0.025 either way.
            float percentComplete = elapsed / duration;
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // map value to [-0.5, 0.5]
            float x = Random.value * 1.0f - 0.5f;
            float y = Random.value * 1.0f - 0.5f;
            x *= magnitude * damper;
            y *= magnitude * damper;

            gamePanel.transform.position = new Vector3(x, y, originalCamPos.z);

            yield return null;
        }

        gamePanel.transform.position = new Vector3(0, 0, 0);
        scoreCount += GetComboToScore(comboCount);
        comboCount = 0;
        feverCount = 0;
        isRed = isYellow = isBlue = currentItemIndex == 50;
       
    }

    /// <summary>
    /// Runs once per frame while isTimer holds. At 0.02 seconds or less it ends the game; otherwise
    /// it tints the bar yellow between 5 and 20 seconds, turns it red below 5 with a tick sound and
    /// a shake, and shows the push hint after five idle seconds. Then it lowers seconds by the
    /// frame time and sets the slider to seconds over maxSeconds.
    /// </summary>
    IEnumerator Timer()
    {
        while (isTimer)
        {
            // The time-out path locks all buttons, stops the fever and finish loops, and zeroes
            // scoreCount and comboCount, so the saved result is 0. It leaves through
            // moveSelectScene.
            if (seconds <= 0.02)
            {
                seconds = 0;
                PlayTimeStop();
                timeSlider.sliderValue = 0;
                isTimer = false;
                isFinish = false;
                isFever = false;
                isFeverCheck = false;
                isBlue = isRed = isYellow = true;
                Debug.Log("Time" + isBlue + isRed + isYellow);
                ui.UpdateMessage("Time Out");
                PlaySound((int)EYETESTSOUND.FINISH_FAIL);
                scoreCount = 0;
                comboCount = 0;
                StartCoroutine("moveSelectScene");
                break;
            }

            if (seconds < 20 && seconds > 5)
            {
                timeSlider.foregroundWidget.color = Color.yellow;
            }
            
            if (seconds < 5)
            {
                PlayTimeSound((int)EYETESTSOUND.TIME);
                iTween.ShakePosition(timeObj, iTween.Hash("x", 0.05f, "y", 0.05f, "time", 0.1f));
                timeSlider.foregroundWidget.color = new Color(255, 0, 0, 1);
            }


            // isQuiescence keeps the hint from starting twice in one idle period. A press zeroes
            // QuiescenceTime, which stops the hint and resets its scale.
            if (QuiescenceTime > 5.0f)
            {
                if (!isQuiescence)
                {
                    Debug.Log("push");
                    isQuiescence = true;
                    push.enabled = true;
                    StartCoroutine("PushEffect");
                }
            }
            else
            {
                if (QuiescenceTime < 5)
                {
                    Debug.Log("push off");
                    isQuiescence = false;
                    push.enabled = false;
                    StopCoroutine("PushEffect");
                    push.transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }

            QuiescenceTime += Time.deltaTime;
            seconds -= Time.deltaTime;
            seconds = Mathf.Abs(seconds);
            timeSlider.sliderValue = seconds / maxSeconds;

            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Stops Timer, then drains the finish gauge at 0.3 per second, so a full gauge empties in
    /// about 3.3 seconds, flashing the background red each frame once the fill drops below 0.3.
    /// When fillAmount reads 0, it calls CheckFinish with isFinish still true, which counts as a
    /// failure.
    /// </summary>
    IEnumerator FinishTime()
    {
        StopCoroutine("Timer");
        while (isFinishTimer)
        {
            if (finishBoader.fillAmount == 0f)
            {
                isFinishTimer = false;
                break;
            }
            finishBoader.fillAmount -= (0.3f * Time.deltaTime);

            if (finishBoader.fillAmount < 0.3)
            {
                StartCoroutine("FinishEffect");
            }

            yield return null;

        }
		
        CheckFinish();
        yield return null;
		
    }

    IEnumerator FinishEffect()
    {
        gamebg.color = Color.red;
        yield return new WaitForSeconds(0.05f);
        gamebg.color = Color.white;
    }

    /// <summary>
    /// Turns the mark by 3 degrees per frame, wrapping to 0 past 360, and draws it at -angle.
    /// Stopping this coroutine freezes angle for CheckFinish.
    /// </summary>
    IEnumerator FinishMarkRotate()
    {
        while (isFinish)
        {
            angle = angle + 3f;
            if (angle > 360f)
            {
                angle = 0f;
            }

            finishRotateObj.GetComponentInChildren<UISprite>().transform.rotation = Quaternion.Euler(0, 0, -angle);

            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }

    /// <summary>
    /// Succeeds only after a button press (isFinish false) and when 360 - angle lies within 15
    /// degrees of the z angle read from the target's first sprite. With a target reading 180, an
    /// angle of 170 gives 190 and passes, while 200 gives 160 and fails. Success adds 5 to
    /// scoreCount, starts the particles and hides the chart; either way the button is destroyed,
    /// the gauge drain stops and moveSelectScene starts.
    /// </summary>
    void CheckFinish()
    {
        float checker = this.finishTargetObj.GetComponentInChildren<UISprite>().transform.localEulerAngles.z;
        float touchAngle = 360 - angle;

        if (!isFinish && touchAngle <= checker + 15 && touchAngle >= checker - 15)
        {
            PlayFinishBGSound((int)EYETESTSOUND.FINISH_SUCCESS);
            ui.UpdateMessage("FINISH SUCCESS");
            StartCoroutine("Particles");
			Debug.Log ("join");
            scoreCount += 5;
			this.visionItemPanel.SetActive(false);
        }
        else
        {
            ui.UpdateMessage("FINISH FAIL");
            PlayFinishBGSound((int)EYETESTSOUND.FINISH_FAIL);
			Debug.Log ("fail");
        }

        DestroyObject(finishObj);
        StopCoroutine("FinishTime");
        StartCoroutine("moveSelectScene");
    }


    /// <summary>
    /// Pulses the push hint between scale 1.5 and 1, taking one second each way, while isQuiescence
    /// holds.
    /// </summary>
    IEnumerator PushEffect()
    {
        while (isQuiescence)
        {
            LeanTween.scale(push.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.0f);
            yield return new WaitForSeconds(1.0f);
            LeanTween.scale(push.gameObject, new Vector3(1f, 1f, 1f), 1.0f);
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Each audio helper takes an EYETESTSOUND value cast to int as the AudioDatas index and sends
    /// it to the one-shot, main, fever, finish or time channel.
    /// </summary>
    void PlaySound(int index)
    {
        sceneAudioController.PlayOneShot(sceneAudioController.AudioDatas[index].clip);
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
        sceneAudioController.TimePlayOneShot(sceneAudioController.AudioDatas[index].clip);
    }

    void PlayTimeStop()
    {
        sceneAudioController.TimeStop();
    }


    /// <summary>
    /// Started after each correct answer and stopped by the next answer, right or wrong. If more
    /// than comboTime seconds pass first, the combo is turned into bonus points and reset, so a
    /// combo lasts only while each answer follows within a second of the hand settling.
    /// </summary>
    IEnumerator CheckCombo()
    {
        float time = 0;
        isCombo = true;
        
        while (isCombo)
        {
            if (this.comboTime < time)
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
    /// Reads gradeMinScores as six thresholds, highest first, so it needs at least six entries; it
    /// returns the letter of the first threshold reached and F below the sixth.
    /// </summary>
    string GetGrade(float score)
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

    int GetComboToScore(int comboCount)
    {
        int score = 0;

        // Maps a combo to bonus points in blocks of five: 0 to 4 give 0, 5 to 9 give 1, 10 to 14
        // give 2, then 4, 6, 8, 11, 14, 17, 21, and 25 for 50 to 54. A combo of 17 gives 17 / 5 =
        // 3 and so 4 points, and any block past 10 gives 0.
        switch (comboCount / 5)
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
                score = 6;
                break;
            case 5:
                score = 8;
                break;
            case 6:
                score = 11;
                break;
            case 7:
                score = 14;
                break;
            case 8:
                score = 17;
                break;
            case 9:
                score = 21;
                break;
            case 10:
                score = 25;
                break;
        }

        return score;
    }
}
