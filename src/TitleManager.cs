/*
 * Runs the title scene. Awake fixes the screen resolution, starts the plugin, and loads the sound
 * and vibration settings from PlayerPrefs into the toggle sprites and the shared UserDataManager
 * flags. The Start coroutine plays the background loop and pulses the prompt until the first
 * press. It then fades the prompt out and fades in the three mode buttons, making them clickable
 * only once they are fully shown. The mode buttons store a game mode on UserDataManager and load a
 * scene, but do nothing while the setting panel is enabled. The setting handlers write "true" or
 * "false" strings that CheckSettingPref reads back.
 */
using UnityEngine;
using System.Collections;

public class TitleManager : MonoBehaviour {
    /// <summary>
    /// Every sound in this scene is looked up in its AudioDatas list by a TITLESOUND value.
    /// </summary>
    public UISceneAudioController sceneAudioController;

    public GameObject titleBg;

    public UIWidget pleaseTouch;
    public UIWidget shadow;
    public UIWidget panelShadow;

    public UIWidget btn_storyMode;
    public UIWidget btn_off;
    public UIWidget btn_freeMode;


    public UIPanel setting;
    
    public UISprite SoundOn;
    public UISprite SoundOff;
    public UISprite VibrationOn;
    public UISprite VibrationOff;
    public UISprite PushOn;
    public UISprite PushOff;


    /// <summary>
    /// Values are indexes into sceneAudioController.AudioDatas, so the clip order must match: BG 0,
    /// TOUCH 1, MENU 2, BUTTON 3.
    /// </summary>
    private enum TITLESOUND{
        BG = 0,
        TOUCH,
        MENU,
        BUTTON,
    }

    private void Awake()
    {
        // Requests a 720 by 1280 fullscreen display.
        Screen.SetResolution(720, 1280, true);
        IgaworksUnityPluginAOS.InitPlugin();
        IgaworksUnityPluginAOS.Common.startApplication();

        // Running here, before Start, gives the toggle sprites and the singleton flags their
        // stored values before any sound plays.
        CheckSettingPref();
    }


    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape works as a back key: if the panel is open, it only closes the panel;
                // otherwise it ends the session and quits.
                if (setting.enabled)
                {
                    setting.enabled = false;
                }
                else
                {
                    IgaworksUnityPluginAOS.Common.endSession();
                    Application.Quit();
                }
            }
        }
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so the waits and the per-frame loop below
    /// don't block the scene.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.8f);
        IgaworksUnityPluginAOS.Common.startSession();
        Debug.Log("sound : " + PlayerPrefs.GetString("sound"));
       
        PlayBGSound((int)TITLESOUND.BG);
        // The prompt's alpha swings between 1 and 0.2, taking 0.8 s each way, until it is
        // cancelled.
        LeanTween.value(pleaseTouch.gameObject, t => pleaseTouch.alpha = t, 1f, 0.2f, 0.8f).setLoopPingPong();

        LeanTween.value(shadow.gameObject, t => shadow.alpha = t, 1f, 0f, 1.3f).setLoopPingPong().setEase(LeanTweenType.easeInOutSine);
       
        // Polls once per frame; by default Unity also reports the first touch as mouse button 0.
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                PlaySound((int)TITLESOUND.TOUCH);           
                break;
            }

            yield return null;
        }

        // The looping tweens must be cancelled first, or they would keep writing alpha and fight
        // the fades below. Each fade starts from the current alpha, so nothing jumps.
        LeanTween.cancel(shadow.gameObject);
        LeanTween.cancel(pleaseTouch.gameObject);
        LeanTween.value(shadow.gameObject, t => shadow.alpha = t, shadow.alpha, 0f, 0.8f);
        LeanTween.value(panelShadow.gameObject, t => panelShadow.alpha = t, panelShadow.alpha, 0f, 0.8f);
        LeanTween.value(pleaseTouch.gameObject, t => pleaseTouch.alpha = t, pleaseTouch.alpha, 0f, 0.8f);

        // The wait matches the 0.8 s fade, so the buttons appear only after the prompt is gone.
        yield return new WaitForSeconds(0.8f);
        btn_storyMode.gameObject.SetActive(true);
        btn_off.gameObject.SetActive(true);
        btn_freeMode.gameObject.SetActive(true);
        LeanTween.value(btn_storyMode.gameObject, t => btn_storyMode.alpha = t, 0f, 1f, 0.4f);
        LeanTween.value(btn_off.gameObject, t => btn_off.alpha = t, 0f, 1f, 0.4f);
        LeanTween.value(btn_freeMode.gameObject, t => btn_freeMode.alpha = t, 0f, 1f, 0.4f);



        // The UIButtons are enabled only after the 0.4 s fade-in has run.
        yield return new WaitForSeconds(0.4f);
        btn_storyMode.GetComponent<UIButton>().enabled = true;
        btn_off.GetComponent<UIButton>().enabled = true;
        btn_freeMode.GetComponent<UIButton>().enabled = true;
    }

    public void OnClick_storyMode()
    {
        // Ignored while the setting panel is enabled, so a press under the open panel can't start
        // a game.
        if (!setting.enabled)
        {
            PlaySound((int)TITLESOUND.MENU);
            // The mode is stored on the shared UserDataManager before the scene load.
            Singleton<UserDataManager>.Instance.SetGameMode(Constants.GAME_STORY_MODE);
            PlayBGStop();
            Application.LoadLevel("StroyMode");
        }
    }
    public void OnClick_quit()
    {
        PlaySound((int)TITLESOUND.MENU);
        Debug.Log("sound : " + PlayerPrefs.GetString("sound"));
        // Reloads the sprites from PlayerPrefs so the panel opens showing the stored state.
        CheckSettingPref();       
        setting.enabled = true;
    }
    public void OnClick_freeMode()
    {
        if (!setting.enabled)
        {
            PlaySound((int)TITLESOUND.MENU);
            Singleton<UserDataManager>.Instance.SetGameMode(Constants.GAME_FREE_MODE);
            PlayBGStop();
            Application.LoadLevel("FreeMode");
        }
    }


    void PlaySound(int index)
    {
        // The index must be within AudioDatas, or the lookup throws.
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


    #region CheckSetting
    /// <summary>
    /// Each On and Off handler plays the button sound and stores its setting at once, but swaps the
    /// sprites only while the panel is enabled.
    /// </summary>
    public void SoundOnCheck()
    {
        PlaySound((int)TITLESOUND.BUTTON);
        PlayerPrefs.SetString("sound", "true");
        Singleton<UserDataManager>.Instance.isSound = true;
        if (setting.enabled)
        {
            // Turning sound on restarts the background loop from the BG clip.
            PlayBGSound((int)TITLESOUND.BG);
            SoundOn.enabled = true;
            SoundOff.enabled = false;
        }
    }

    public void VibrationOnCheck()
    {
        PlaySound((int)TITLESOUND.BUTTON);
        PlayerPrefs.SetString("vibration", "true");
        Singleton<UserDataManager>.Instance.isVibration = true;
        if (setting.enabled)
        {
            VibrationOn.enabled = true;
            VibrationOff.enabled = false;
        }
     
    }

    /// <summary>
    /// Unlike sound and vibration, the push handlers change only the sprites and store nothing.
    /// </summary>
    public void pushOnCheck()
    {
        PlaySound((int)TITLESOUND.BUTTON);
        if (setting.enabled)
        {
            PushOn.enabled = true;
            PushOff.enabled = false;
        }
    }


    public void SoundOffCheck()
    {
        PlaySound((int)TITLESOUND.BUTTON);
        PlayerPrefs.SetString("sound", "false");
        Singleton<UserDataManager>.Instance.isSound = false;

        if (setting.enabled)
        {
            PlayBGStop();
            SoundOn.enabled = false;
            SoundOff.enabled = true;
        }     
    }

    public void VibrationOffCheck()
    {
        PlayerPrefs.SetString("vibration", "false");
        Singleton<UserDataManager>.Instance.isVibration = false;
        PlaySound((int)TITLESOUND.BUTTON);

        if (setting.enabled)
        {
            VibrationOn.enabled = false;
            VibrationOff.enabled = true;
        }  
    }

    public void pushOffCheck()
    {
        PlaySound((int)TITLESOUND.BUTTON);
        if (setting.enabled)
        {
            PushOn.enabled = false;
            PushOff.enabled = true;
        }
    }
    #endregion

    /// <summary>
    /// Unity calls this with true when the app goes to the background and with false when it
    /// returns; the plugin session follows that.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // On pause
            Debug.Log("go to Background");
            IgaworksUnityPluginAOS.Common.endSession();
        }
        else
        {
            // Off pause
            Debug.Log("go to Foreground");
            IgaworksUnityPluginAOS.Common.startSession();
        }
    }

    /// <summary>
    /// GetString returns an empty string for a missing key, which is taken as "true" and written
    /// back. Any other value but exactly "true" counts as off; for example, "True" turns sound off.
    /// </summary>
    void CheckSettingPref()
    {
        string sound = PlayerPrefs.GetString("sound");
        if(sound == string.Empty)
        {
            sound = "true";
            PlayerPrefs.SetString("sound", "true");
        }
        Debug.Log("sound c : " + sound);
        if ("true" == sound)
        {
            SoundOn.enabled = true;
            SoundOff.enabled = false;
            Singleton<UserDataManager>.Instance.isSound = true;
        }
        else
        {
            SoundOn.enabled = false;
            SoundOff.enabled = true;
            Singleton<UserDataManager>.Instance.isSound = false;
        }


        string vibration = PlayerPrefs.GetString("vibration");       
        if (vibration == string.Empty)
        {
            vibration = "true";
            PlayerPrefs.SetString("vibration", "true");
        }

        Debug.Log("vibration c: " + vibration);
        if ("true" == vibration)
        {
            VibrationOn.enabled = true;
            VibrationOff.enabled = false;
            Singleton<UserDataManager>.Instance.isVibration = true;
        }
        else
        {
            VibrationOn.enabled = false;
            VibrationOff.enabled = true;
            Singleton<UserDataManager>.Instance.isVibration = false;
        }
    }
}
