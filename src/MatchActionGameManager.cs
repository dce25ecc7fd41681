/*
 * Runs a timed colour-matching round. After an intro, a quiz coroutine keeps picking a random
 * stage sprite and puts the matching monitor sprite in one random slot, with different sprites in
 * the other slots, while Update counts leftTime down. Button presses are checked against
 * correctIndex, and isInputAvailabe allows one judged answer per quiz. Seven correct answers in a
 * row pause the quiz and the timer for a fever phase, which then restarts the quiz loop. When
 * leftTime runs out, IEnum_timeCheck grades the score, may offer bonus fever taps, stores the
 * results in UserDataManager and loads ResultScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class MatchActionGameManager : MonoBehaviour 
{
    //연결
    public UISprite push;
    /// <summary>
    /// True while the push hint is showing; PushEffect keeps pulsing for as long as it stays true.
    /// </summary>
    private bool isQuiescence; //가만히 있는 상태
    /// <summary>
    /// Seconds since the last button or fever press; it only advances in Update while isTimerGoing
    /// is true.
    /// </summary>
    private float QuiescenceTime; //쉬는 타임
    //********sound enum & function  
    public UISceneAudioController sceneAudioController;
    /// <summary>
    /// Each value is used as an index into sceneAudioController.AudioDatas, so the order of this
    /// enum must match that array.
    /// </summary>
    private enum MATCHSOUND
    {
        BUTTON, // 0 
        FINISH, //1
        ANSWER, //2
        WRONG_ANSWER, //3
        CHANGE, //4
        O, //5
        X, //6
        BG, //7
        FEVER, //8
        FINISHBG, //9
        FINISH_SUCCESS, //10
        FINISH_FAIL, //11
        FINISH_MOVE, //12
    }

    // 모니터 스프라이트들...
    public Sprite[] spr_monitors;

    // 모니터 오브젝트들...
    public SpriteRenderer[] ren_monitors;

    // 스테이지 스프라이트들..
    public Sprite[] spr_stages;

    // 스테이지 오브젝트
    public SpriteRenderer ren_stage;

    // 명령 오브젝트
    public SpriteRenderer spr_instruction;

    // 정답, 오답 스프라이트
    public Sprite spr_correct;

    public Sprite spr_wrong;


    // 현재 전체 시간에서, 버튼을 누를 수 있는지 (버튼 입력에 대한 출력이 이루어진 이후)
    public bool isInputAvailabe;

    // 점수와 콤보
    public float score;
    public int combo;


    // 현재 정답의 순서
    private int correctIndex;

    // 현재 남은 시간 
    private float leftTime;

    // 화면 구성
    private GameUiManager ui;


    /// <summary>
    /// GetGrade reads indexes 0 to 5 as the minimum scores for S to E, so this needs at least six
    /// entries, highest first.
    /// </summary>
    public float[] gradeMinScores;

    public string gradeString;

    /// <summary>
    /// Start value of leftTime, cap for the fever time bonus and divisor for the time slider.
    /// </summary>
    public float playableTime = 30;
    /// <summary>
    /// Wait between quizzes; it shrinks each quiz but never drops below minDelay.
    /// </summary>
    public float delay = 1;
    public float minDelay = 1;

    /// <summary>
    /// Gates the countdown and the idle hint in Update; it is false during the intro, during fever
    /// and after the game ends.
    /// </summary>
    private bool isTimerGoing;
    /// <summary>
    /// Switches the fever button from adding time to adding score.
    /// </summary>
    private bool isGameOver;

    private void Awake()
    {
        ui = GetComponent<GameUiManager>();
    }

    IEnumerator Start()
    {
        PlayBGSound((int)MATCHSOUND.BG);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("GameStart");
    }

    IEnumerator GameStart()
    {
        ui.UpdateGameStart("GAME START");

        yield return new WaitForSeconds(1);

        // Subscribed once here; the same handler serves both fever during play and the bonus
        // window after game over.
        UIEventListener.Get(ui.feverBtn.gameObject).onClick += OnFeverButtonPressed;

        leftTime = playableTime;

        //명령 오브젝트 이동
        LeanTween.move(spr_instruction.gameObject, new Vector3(0,0f, 0f), 0.5f).setEase(LeanTweenType.easeInQuint);
        // Both tweens start together: the first slides the instruction to the centre in 0.5 s, and
        // the second waits 3 s before sliding it out to x = -7. The 5 s wait below covers both.
        LeanTween.move(spr_instruction.gameObject, new Vector3(-7, 0f, 0f), 0.5f).setEase(LeanTweenType.easeInQuint).setDelay(3);

        yield return new WaitForSeconds(5);
        // Started by name so OnClickBtn can stop the quiz loop with
        // StopCoroutine("IEnum_makeQuiz").
        StartCoroutine("IEnum_makeQuiz");
        StartCoroutine("IEnum_timeCheck");
    }

    IEnumerator IEnum_makeQuiz()
    {
        PlaySound((int)MATCHSOUND.CHANGE);
        isTimerGoing = true;
        // leftTime is only checked after each delay. At the top of each pass, isInputAvailabe
        // still being true means the last quiz got no press, which costs the combo and 2 seconds.
        while (leftTime > 0)
        {
            //이전 문제에 응답이 없었을 경우
            if (isInputAvailabe)
            {
                // 콤보 초기화
                combo = 0;
                // 시간을 삭감한다.
                leftTime -= 2;
            }

            // 입력 가능.
            isInputAvailabe = true;

            // 스테이지는 몇번째 인덱스인지
            int stageIndex = Random.Range(0, 6);

            // 모니터는 몇번 째 인덱스가 정답인 지
            correctIndex = Random.Range(0, 3);

            // 스테이지 교체.
            ren_stage.sprite = spr_stages[stageIndex];
            iTween.PunchScale(ren_stage.gameObject, Vector3.one * 0.15f, 0.9f);

            // 3개의 버튼의 색상을 교체 (정답 버튼 색상은 스테이지 색상으로, 나머지 버튼은 0~6사이에서 랜덤값으로 지정)
            for (int i = 0; i < ren_monitors.Length; i++)
            {
                // The integer Random.Range excludes its upper bound, so stageIndex is 0 to 5;
                // spr_stages and spr_monitors need six entries in matching order.
                if (i == correctIndex)  // 정답 버튼 색상은 스테이지 색상으로.
                {
                    ren_monitors[i].sprite = spr_monitors[stageIndex];
                    
                }
                else// 나머지 버튼은 0~6사이에서 랜덤값으로 지정
                {
                    // Redraws until the value differs from stageIndex, so only the correct slot
                    // shows the stage's sprite; the two wrong slots may match each other. For
                    // example, with stageIndex 2, drawing 2 and then 4 gives sprite 4.
                    while(true)
                    {
                        // 0~6 사이에서 랜덤 값으로 설정..
                        int rand = Random.Range(0, 6);

                        // 스테이지 색상과 해당 버튼의 색상이 같지 않도록.
                        if (rand == stageIndex)
                            continue;

                        ren_monitors[i].sprite = spr_monitors[rand];            
                        break;
                    }
                }
            }


            // 점점 delay값을 감소시키면 출력 속도가 빨라낸다.
            // 최소 딜레이는 minDelay
            delay -= Time.deltaTime * 5;
            // Example: with delay 2 and a last frame of 0.02 s, delay becomes 1.9. With the
            // default delay and minDelay both at 1, it stays at 1.
            delay = (delay > minDelay) ? delay : minDelay;


            // 해당 딜레이 만큼 재우고 간다.
            yield return new WaitForSeconds(delay);

        }
        isTimerGoing = false;
    }

    IEnumerator IEnum_timeCheck()
    {
        // Polls every frame; penalties from both the quiz loop and wrong answers can end the round
        // early.
        while (leftTime > 0)
            yield return null;

        isTimerGoing = false;
        isGameOver = true;
        // A quiz left unanswered takes no pick once the game is over.
        isInputAvailabe = false;

        // GetGrade runs before the bonus window, so bonus taps raise the stored score but not the
        // grade.
        gradeString = GetGrade(score);

        // 게임이 끝났다는 메시지를 표시해주고
        ui.UpdateMessage("Game Over");
        print("Game Over - Score : " + score + " / Grade : " + gradeString);
        // 결과 보여주기

        if (gradeString == "S" || gradeString == "A" || gradeString == "B")
        {
            // Only for grades S, A or B, the fever button shows for 3 seconds. Because isGameOver
            // is already true, each press in that window adds a point.
            ui.PlayFeverBg();
            ui.ShowFeverBtn(3f);
            yield return new WaitForSeconds(3);
        }

        // Written after the bonus window so that bonus taps are counted.
        Singleton<UserDataManager>.Instance.gameScore = (int)score;
        // Stores the negated score, e.g. a score of 12 gives -12.
        Singleton<UserDataManager>.Instance.gameTime = -(int)score;
        Singleton<UserDataManager>.Instance.gameGrade = gradeString;

        ui.ShowGameOver();
        yield return new WaitForSeconds(1);
        Application.LoadLevel("ResultScene");
    }

    void Update()
    {
        //안드로이드 백키코드 !!
        if (Application.platform == RuntimePlatform.Android)
        {
            // Android back key: only game mode 1 loads StroyMode, and every other mode loads
            // FreeMode.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                int gameMode = Singleton<UserDataManager>.Instance.GetGameMode();
                switch (gameMode)
                {
                    case 0://free
                        Application.LoadLevel("FreeMode");
                        break;
                    case 1://story
                        Application.LoadLevel("StroyMode");
                        break;
                    case 2://competition d
                        Application.LoadLevel("FreeMode");
                        break;
                    case 3://competition n
                        Application.LoadLevel("FreeMode");
                        break;

                    default:
                        Application.LoadLevel("FreeMode");
                        break;
                }

            }
        }

        //가만히 있는 시간이 5초를 넘으면 push 이펙트를 표시하고, 입력이 있으면 끈다
        if(isTimerGoing)
        {            
            // After more than 5 idle seconds the hint is shown and its pulse starts once. After a
            // press resets the counter below 5, the hint is hidden and its scale restored. At
            // exactly 5, neither branch runs.
            if (QuiescenceTime > 5 && isQuiescence == false)
            {
                Debug.Log("push");               
                isQuiescence = true;
                push.enabled = true;                
                StartCoroutine("PushEffect");

            }
            else if (QuiescenceTime < 5)
            {
                Debug.Log("push off");
                isQuiescence = false;
                push.enabled = false;
                StopCoroutine("PushEffect");
                push.transform.localScale = new Vector3(1, 1, 1);
            }

            // Both counters advance only while isTimerGoing is true, so the intro and fever take
            // no time off the round.
            QuiescenceTime += Time.deltaTime;
            leftTime -= Time.deltaTime;
        }

        // Runs every frame, even while paused; e.g. 15 of 30 seconds left gives 0.5.
        ui.UpdateTimeSlide(leftTime / playableTime);
    }

    /// <summary>
    /// Button hooks that map to monitor indexes 0, 1 and 2.
    /// </summary>
    public void OnClick_btn1() { OnClickBtn(0); }
    public void OnClick_btn2() { OnClickBtn(1); }
    public void OnClick_btn3() { OnClickBtn(2); }

    /// <summary>
    /// Every press plays the button sound and resets the idle counter, but only the first press per
    /// quiz is judged, because isInputAvailabe is cleared.
    /// </summary>
    public void OnClickBtn(int index)
    {   
        PlaySound((int)MATCHSOUND.BUTTON);
        //누르면 타이머 초기화
        QuiescenceTime = 0;
        // 버튼이 눌릴 수 있는 상태인지 체크
        if (isInputAvailabe)
        {
            isInputAvailabe = false;


            if (index == correctIndex)
            {
                PlaySound((int)MATCHSOUND.O);
                // 맞을 경우, 정답 연출을 해줌 대신 해당 버튼 색상만 바뀜.
                ren_monitors[index].sprite = spr_correct;
                iTween.PunchScale(ren_monitors[index].gameObject, Vector3.one * 0.15f, 0.9f);

                // 점수를 올리고
                score ++;
                combo ++;
                ui.UpdateScore(score);

                // 콤보를 표시하고
                if (combo >= 7)
                {
                    // On the seventh correct answer in a row, the countdown pauses and the quiz
                    // loop stops. The combo resets, so the next fever needs another seven.
                    isTimerGoing = false;
                    StopCoroutine("IEnum_makeQuiz");

                    ui.PlayFeverBg();
                    ui.ShowFeverBtn(3);

                    StartCoroutine("IEnum_fever");
                    combo = 0;
                    ui.isFever = true;
                }
                else
                    ui.UpdateCombo(combo);
            }
            else
            {
                
                // A wrong answer shakes the stage, vibrates, costs 1 second and resets the combo;
                // an unanswered quiz costs 2 seconds.
                iTween.ShakePosition(ren_stage.gameObject, iTween.Hash("x", 0.2f, "y", 0.2f, "time", 0.5f));
                Singleton<UserDataManager>.Instance.Vibration();
                PlaySound((int)MATCHSOUND.X);
                // 틀릴 경우, 버튼 정답 연출을 해주고 시간이 차감됨..
                ren_monitors[index].sprite = spr_wrong;
                iTween.PunchScale(ren_monitors[index].gameObject, Vector3.one * 0.15f, 0.9f);

                // 실제 시간이 차감되는거야... 코루틴에서 while문으로 체크하는곳에 걸림
                leftTime--;
                combo = 0;
            }
        }
    }


    /// <summary>
    /// Swaps to fever music and waits while ui.isFever stays true, then waits 1 second. It then
    /// restores the main music and restarts the quiz loop, which sets isTimerGoing again.
    /// </summary>
    public IEnumerator IEnum_fever()
    {
        PlayBGStop();
        PlayFeverBGSound((int)MATCHSOUND.FEVER);
        yield return null;

        while (ui.isFever)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1);
        
        PlayFeverBGStop();
        PlayBGSound((int)MATCHSOUND.BG);
        StartCoroutine("IEnum_makeQuiz");
    }

    /// <summary>
    /// During play each press adds 0.3 s, capped at playableTime (29.9 becomes 30). After game over
    /// each press adds one point instead.
    /// </summary>
    void OnFeverButtonPressed(GameObject go)
    {
        //눌리면 타이머 초기화
        QuiescenceTime = 0;
        PlaySound((int)MATCHSOUND.FINISH);
        if (isGameOver == true)
        {
            score++;
            ui.UpdateScore(score);
        }
        else
        {
            leftTime += 0.3f;
            leftTime = Mathf.Min(leftTime, playableTime);
        }
    }

    /// <summary>
    /// Thresholds are checked from highest to lowest and the first one met wins. With
    /// [20,15,10,6,3,1], a score of 12 gives B and a score of 0 gives F.
    /// </summary>
    public string GetGrade(float score)
    {
        if (score >= gradeMinScores[0])
            return "S";

        if (score >= gradeMinScores[1])
            return "A";

        if (score >= gradeMinScores[2])
            return "B";

        if (score >= gradeMinScores[3])
            return "C";

        if (score >= gradeMinScores[4])
            return "D";

        if (score >= gradeMinScores[5])
            return "E";

        return "F";
    }
    //눌리지 않을 경우를 체크하는 에니메이션 함수
    IEnumerator PushEffect()
    {
        // Scales the hint up to 1.5 and back to 1 every 2 seconds; Update stops this by name and
        // resets the scale.
        while (isQuiescence)
        {
            LeanTween.scale(push.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1);
            yield return new WaitForSeconds(1f);
            LeanTween.scale(push.gameObject, new Vector3(1f, 1f, 1f), 1);
            yield return new WaitForSeconds(1f);

        }
    }



    #region SOUND
    /// <summary>
    /// Plays the clip at AudioDatas[index] once; callers pass MATCHSOUND values.
    /// </summary>
    private void PlaySound(int index)
    {
        sceneAudioController.PlayOneShot(sceneAudioController.AudioDatas[index].clip);

    }
    /// <summary>
    /// Loops the clip at AudioDatas[index] as the main background music.
    /// </summary>
    private void PlayBGSound(int index)
    {
        sceneAudioController.MainBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
    }
    private void PlayBGStop()
    {
        sceneAudioController.MainBgStop();
    }

    private void PlayFeverBGSound(int index)
    {
        sceneAudioController.FeverBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
    }
    private void PlayFeverBGStop()
    {
        sceneAudioController.FeverBgStop();
    }

    private void PlayFinishBGSound(int index)
    {
        sceneAudioController.FinishBgPlayLoop(sceneAudioController.AudioDatas[index].clip);
    }
    private void PlayFinishBGStop()
    {
        sceneAudioController.FinishBgStop();
    }

    #endregion
}
