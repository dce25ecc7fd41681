/*
 * Holds game-wide state on a singleton: the settings flags, scores, stage, game mode and the last
 * game's results, plus small PlayerPrefs integer helpers. TitleManager sets isSound, isVibration
 * and gameMode; Vibration reads isVibration.
 */
using UnityEngine;

public class UserDataManager : Singleton<UserDataManager> {

    public bool isFirst;
    public bool isSound;
    public bool isVibration;
    public int score;
    public int highScore;
    public int currentStage;
    public int gameMode; // 1 : storyMode, 2: freeMode
    public int gameType;
    public float gameTime;
    public int gameScore;
    public string gameGrade;


    /// <summary>
    /// A missing key gives 1, not 0, so a stored 1 can't be told apart from no value.
    /// </summary>
    public int GetIntFromPlayerPrefs(string key)
    {
        Debug.Log("GetIntFromPlayerPrefs : " + key);
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetInt(key);
        else
            return 1;
    }

    public void SetIntAtPlayerPrefs(string key, int value)
    {
        Debug.Log("SetIntAtPlayerPrefs : " + key + ", " + value);
        PlayerPrefs.SetInt(key, value);
    }

    public void SetGameMode(int mode)
    {
        gameMode = mode;
        Debug.Log("set : " + gameMode + ", " + mode);
    }

    public int GetGameMode()
    {
        Debug.Log("get : " + gameMode);
        return gameMode;
    }

    public void Vibration()
    {
        // Reads the flag from the shared instance, so it vibrates only when that instance's
        // isVibration is true.
        if (!Singleton<UserDataManager>.Instance.isVibration) return;
        Handheld.Vibrate();
    }
}
