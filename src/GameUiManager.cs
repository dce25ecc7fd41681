/*
 * Drives the in-game HUD for a game scene: score and combo text, the start and message pop-ups,
 * the background animator states, the fever countdown button, the finish label and the time
 * slider. Other scripts call its public methods. Pop-ups use iTween punch scales and LeanTween
 * fades, and the fever countdown runs in two coroutines that share the isFever flag.
 */
using UnityEngine;
using System.Collections;

public class GameUiManager : MonoBehaviour {

    public UILabel lb_score;
    public UILabel lb_combo;
    public UILabel lb_gameOver;

    public UILabel lb_message;

    public UILabel lb_gameStart;
    public Animator bgAni;

    public GameObject feverBtnBg;
    public UIButton feverBtn;
    public bool isFever = false;

    public UISprite spr_feverTime1;
    public UISprite spr_feverTime2;

    public UI2DSprite spr_finishLabel;

    public UISlider timeSlide;
    
    void Start()
    {
        // Only these two labels are checked here; the update methods below need every label they
        // touch to be assigned.
        if(lb_score != null)
        lb_score.text = "0";

        if(lb_combo != null)
        lb_combo.text = string.Empty;
    }

    public void UpdateScore(float score)
    {
        // N0 rounds to a whole number with group separators, e.g. 12345.6 shows as 12,346 (the
        // separator depends on the culture).
        lb_score.text = score.ToString("N0");
    }

    public void UpdateCombo(int combo)
    {
        // Cancelling first stops the previous combo's fade, so a new combo shows at full alpha: it
        // punches for 0.5 s, then fades from 1 to 0 over 0.7 s after a 0.3 s delay.
        LeanTween.cancel(lb_combo.gameObject);
        lb_combo.alpha = 1;
        lb_combo.text = combo.ToString("N0")+" Combo";
        iTween.PunchScale(lb_combo.gameObject, Vector3.one * 0.2f, 0.5f);
        LeanTween.value(lb_combo.gameObject, t=> lb_combo.alpha = t, 1, 0, 0.7f).setDelay(0.3f);
    }

    public void UpdateGameStart(string text)
    {
        Debug.Log(text);
        LeanTween.cancel(lb_gameStart.gameObject);
        lb_gameStart.alpha = 1;
        lb_gameStart.text = text;
        iTween.PunchScale(lb_gameStart.gameObject, Vector3.one * 0.4f, 1f);
        LeanTween.value(lb_gameStart.gameObject, t => lb_gameStart.alpha = t, 1, 0, 1f).setDelay(1f);
    }

    public void UpdateMessage(string str)
    {
        // No fade is scheduled here, so the message stays at full alpha after the punch.
        LeanTween.cancel(lb_message.gameObject);
        lb_message.alpha = 1;
        lb_message.text = str;
        iTween.PunchScale(lb_message.gameObject, Vector3.one * 0.4f, 0.5f);
    }
    
    public void PlayFeverBg()
    {
        bgAni.Play("fever");

    }

    public void StopFeverBg()
    {
        bgAni.Play("idle");
    }

    public void ShowFeverBtn(float duration)
    {
        feverBtnBg.SetActive(true);
        feverBtnBg.GetComponent<UIWidget>().alpha = 1;
        isFever = true;
        StartCoroutine("Ienum_updateFeverBtns", duration);
    }

    /// <summary>
    /// Counts duration seconds down: both fill sprites go from 1 toward 0, e.g. with duration 5
    /// they are at 0.6 when t is 2. Then the background returns to idle, the button fades out over
    /// 0.6 s and is hidden, and clearing isFever ends the blinking. A duration of 0 skips the
    /// countdown.
    /// </summary>
    IEnumerator Ienum_updateFeverBtns(float duration)
    {
        float t = 0;
        isFever = true;
        StartCoroutine("IEnum_aniFeverTime");
        while (t < duration)
        {
            t += Time.deltaTime;
            spr_feverTime1.fillAmount = (duration - t) / duration;
            spr_feverTime2.fillAmount = (duration - t) / duration;
            yield return null;
        }

        StopFeverBg();
        LeanTween.value(feverBtnBg, t1 => feverBtnBg.GetComponent<UIWidget>().alpha = t1, 1, 0, 0.6f);
        yield return new WaitForSeconds(0.6f);
        feverBtnBg.SetActive(false);
        isFever = false;
    }

    IEnumerator IEnum_aniFeverTime()
    {
        // Blinks the second timer sprite every 0.3 s while isFever is true; the flag is checked
        // only once per full blink.
        while (isFever)
        {
            spr_feverTime2.alpha = 0;
            yield return new WaitForSeconds(0.3f);
            spr_feverTime2.alpha = 1;
            yield return new WaitForSeconds(0.3f);
        }
    }

    public void ShowGameOver()
    {
        bgAni.Play("finish");
        lb_score.enabled = false;
        spr_finishLabel.enabled = true;
    }

    public void UpdateTimeSlide(float val)
    {
        timeSlide.value = val;
    }
}
