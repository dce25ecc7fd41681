/*
 * Stores the sfx and music volumes in PlayerPrefs and pushes the effective pair to every
 * registered listener through one multicast delegate. Mute saves the current level in
 * previousVolumes before writing zero, and Resume writes back the saved level, or 1 when none
 * fits. The temporary mute flags only change what listeners receive. The stored values stay as
 * they are. A missing key reads as full volume, 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class VolumeController : Singleton<VolumeController>
{
    public enum VolumeType
    {
        Sfx,
        Music
    }

    public delegate void SetVolumeDelegate(float sfxVolume, float musicVolume);
    private SetVolumeDelegate setVolumeCallback;
    
    private readonly Dictionary<VolumeType, float> previousVolumes = new Dictionary<VolumeType, float>();
    private bool isMuteAllTemporary;
    private bool isMuteSFXTemporary;


    public void RegisterVolumeController(SetVolumeDelegate setVolumeCB)
    {
        // The new listener gets the current volumes once before it joins, so this call does not
        // repeat to earlier listeners.
        CallbackSetVolume(setVolumeCB);
        setVolumeCallback += setVolumeCB;
    }

    public void RemoveVolumeController(SetVolumeDelegate setVolumeCB)
    {
        setVolumeCallback -= setVolumeCB;
    }

    public void SetVolume(VolumeType volumeType, float volume)
    {        
        // While everything is temporarily muted, the new value is still stored, but listeners are
        // not told until ResumeAllTemorary pushes it.
        SetVolume(volumeType, volume, !isMuteAllTemporary);
    }

    private void SetVolume(VolumeType volumeType, float volume, bool invokeCallback)
    {
        SetValueAtPlayerPrefs(VolumeTypeToPrefsString(volumeType), volume);
        if (invokeCallback && setVolumeCallback != null)
            CallbackSetVolume(setVolumeCallback);
    }

    public void Mute(VolumeType volumeType)
    {
        // Without this check a second Mute would overwrite the saved level with zero.
        if (IsMuted(volumeType))
            return;

        if (previousVolumes.ContainsKey(volumeType))
            previousVolumes[volumeType] = GetVolume(volumeType);
        else
            previousVolumes.Add(volumeType, GetVolume(volumeType));
        SetVolume(volumeType, 0);
    }

    public void MuteAllTemporary()
    {
        isMuteAllTemporary = true;
        isMuteSFXTemporary = false;
        CallbackSetVolume(setVolumeCallback);
    }

    public void ResumeAllTemorary()
    {
        isMuteAllTemporary = false;
        isMuteSFXTemporary = false;
        CallbackSetVolume(setVolumeCallback);
    }

    public void MuteSFXTemporary()
    {
        // Under an all-mute the sfx volume is already zero, so the sfx flag is only set when no
        // all-mute is active.
        isMuteSFXTemporary = !isMuteAllTemporary;
        CallbackSetVolume(setVolumeCallback);
    }

    public void ResumeSFXTemporary()
    {
        isMuteSFXTemporary = false;
        CallbackSetVolume(setVolumeCallback);
    }


    public void Resume(VolumeType volumeType)
    {
        if (!IsMuted(volumeType))
            return;

        // A level saved by Mute is at least 0.05. If SetVolume(Sfx, 0.02) is called without Mute,
        // there is no entry, so Resume sets 1.
        if (previousVolumes.ContainsKey(volumeType) &&
            previousVolumes[volumeType] > 0.05f)
            SetVolume(volumeType, previousVolumes[volumeType]);
        else
            SetVolume(volumeType, 1);
    }

    public bool IsMuted(VolumeType volumeType)
    {
        // Below 0.05 counts as muted. A type that was never stored reads 1, so it is not muted.
        return GetVolume(volumeType) < 0.05f;
    }

    public float GetVolume(VolumeType volumeType)
    {
        return GetValueFromPlayerPrefs(VolumeTypeToPrefsString(volumeType));
    }

    private string VolumeTypeToPrefsString(VolumeType volumeType)
    {
        switch (volumeType)
        {
            case VolumeType.Sfx:
                return Constants.PlayerPrefKeys.SfxVolume;
            case VolumeType.Music:
                return Constants.PlayerPrefKeys.MusicVolume;
        }

        return "unknown";
    }

    private float GetValueFromPlayerPrefs(string key)
    {
        if (PlayerPrefs.HasKey(key))
            return PlayerPrefs.GetFloat(key);
        else
            return 1f;
    }

    private void SetValueAtPlayerPrefs(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    private void CallbackSetVolume(SetVolumeDelegate callback)
    {
        if (callback == null)
            return;

        // Say sfx is stored as 0.7 and music as 0.4. An sfx-only temporary mute sends (0, 0.4),
        // and an all-mute sends (0, 0).
        var sfxVolume = isMuteAllTemporary || isMuteSFXTemporary ? 0 : GetVolume(VolumeType.Sfx);
        var musicVolume = isMuteAllTemporary ? 0 : GetVolume(VolumeType.Music);
        callback(sfxVolume, musicVolume);        
    }
}
