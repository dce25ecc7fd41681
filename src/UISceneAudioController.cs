/*
 * Plays the UI scene's sounds through five AudioSource components that Awake adds to this object:
 * one for one-shot and looped effects, three for the main, fever and finish background loops, and
 * one for the time warning. Awake registers SetVolume with the VolumeController singleton, which
 * calls it at once and on every later volume change, and OnDestroy unregisters it. Each play
 * method returns silently when the user data's sound flag is off or the clip is null. The stop
 * methods have no such check.
 */
using UnityEngine;

public class UISceneAudioController : MonoBehaviour
{
    public AudioData[] AudioDatas;

    public AudioSource GeneralAudio;
    public AudioSource MainBgAudio;
    public AudioSource FeverBgAudio;
    public AudioSource FinishBgAudio;
    public AudioSource TimeAudio;

    void Awake()
    {
        GeneralAudio = this.gameObject.AddComponent<AudioSource>();
        MainBgAudio = this.gameObject.AddComponent<AudioSource>();
        FeverBgAudio = this.gameObject.AddComponent<AudioSource>();
        FinishBgAudio = this.gameObject.AddComponent<AudioSource>();
        TimeAudio = this.gameObject.AddComponent<AudioSource>();
        // The sources must exist before this call, because registering calls SetVolume at once
        // with the current volumes.
        Singleton<VolumeController>.Instance.RegisterVolumeController(SetVolume);
    }

    private void OnDestroy()
    {
        // Keeps the long-lived singleton from calling SetVolume on sources that no longer exist
        // after this object is destroyed.
        Singleton<VolumeController>.Instance.RemoveVolumeController(SetVolume);
    }

    public void SetVolume(float sfxVolume, float musicVolume)
    {
        GeneralAudio.volume = sfxVolume;
        MainBgAudio.volume = sfxVolume;
        FeverBgAudio.volume = sfxVolume;
        FinishBgAudio.volume = sfxVolume;
        TimeAudio.volume = sfxVolume;
        NGUITools.soundVolume = sfxVolume;
    }

    /// <summary>
    /// Linear search where the first entry with a matching name wins; null when none matches, which
    /// the play methods then ignore.
    /// </summary>
    public AudioClip GetClip(string name)
    {
        foreach (var item in AudioDatas)
        {
            if(item.name == name)
            {
                return item.clip;
            }
        }
        return null;
    }

    public void PlayOneShot(AudioClip clip)
    {
        Debug.Log("PlayOneShot sound : " + Singleton<UserDataManager>.Instance.isSound);
        if (!Singleton<UserDataManager>.Instance.isSound)
            return;

        Debug.Log("PlayOneShot sound : " + PlayerPrefs.GetString("sound"));
        if(clip != null)
        {
            GeneralAudio.PlayOneShot(clip);
        }
    }

    public void PlayLoop(AudioClip clip)
    {
        if (!Singleton<UserDataManager>.Instance.isSound)
            return;

        if (clip != null)
        {
            // The looped clip shares GeneralAudio with one-shots, so Stop halts this loop and a
            // later PlayLoop replaces it.
            GeneralAudio.loop = true;
            GeneralAudio.clip = clip;
            GeneralAudio.Play();
        }
    }
    
    public void MainBgPlayLoop(AudioClip clip)
    {
        Debug.Log("MainBgPlayLoop sound : " + Singleton<UserDataManager>.Instance.isSound);
        if (!Singleton<UserDataManager>.Instance.isSound)
            return;

        Debug.Log("MainBgPlayLoop sound : " + PlayerPrefs.GetString("sound"));
        if (clip != null)
        {
            // Calling this again restarts the loop from its start, even with the same clip.
            MainBgAudio.loop = true;
            MainBgAudio.clip = clip;
            MainBgAudio.Play();
        }
    }

    public void FeverBgPlayLoop(AudioClip clip)
    {
        if (!Singleton<UserDataManager>.Instance.isSound)
            return;

        if (clip != null)
        {
            FeverBgAudio.loop = true;
            FeverBgAudio.clip = clip;
            FeverBgAudio.Play();
        }
    }

    public void FinishBgPlayLoop(AudioClip clip)
    {
        if (!Singleton<UserDataManager>.Instance.isSound)
            return;

        if (clip != null)
        {
            FinishBgAudio.loop = true;
            FinishBgAudio.clip = clip;
            FinishBgAudio.Play();
        }
    }

    /// <summary>
    /// The games call this every frame while time runs low; the clip starts again only once the
    /// last play has ended, so the warnings do not pile up.
    /// </summary>
    public void TimePlayOneShot(AudioClip clip)
    {
        if (!Singleton<UserDataManager>.Instance.isSound)
            return;

        if (clip != null && !TimeAudio.isPlaying)
        {
            // Clip and Play are used here rather than PlayOneShot so that isPlaying reflects this
            // clip; loop keeps its default of off, so the clip ends on its own.
            TimeAudio.clip = clip;
            TimeAudio.Play();
        }
    }

    /// <summary>
    /// The stop methods do not check the sound flag, so a loop can still be stopped after sound is
    /// turned off.
    /// </summary>
    public void MainBgStop()
    {
        MainBgAudio.Stop();
    }

    public void FeverBgStop()
    {
        FeverBgAudio.Stop();
    }

    public void FinishBgStop()
    {
        FinishBgAudio.Stop();
    }

    public void Stop()
    {
        GeneralAudio.Stop();
    }

    public void TimeStop()
    {
        TimeAudio.Stop();
    }
}
