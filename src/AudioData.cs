using UnityEngine;

/// <summary>
/// One named clip of a UISceneAudioController; scenes list them in their sound enum's order.
/// </summary>
[System.Serializable]
public class AudioData
{
    public string name;
    public AudioClip clip;
}
