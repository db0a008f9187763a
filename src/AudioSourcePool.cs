using System.IO;
using UnityEngine;

/// <summary>
/// Plays the game's sounds from Resources through one AudioSource of its own.
/// </summary>
public class AudioSourcePool : Singleton<AudioSourcePool>
{
    public string defaultPath = "Sound/";

    private AudioSource mAudioSource;

    void Awake()
    {
        mAudioSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// name is a file name such as "Match.wav"; nothing plays while the sound setting is off.
    /// </summary>
    public void PlaySound(string name)
    {
        if (!Singleton<DataSetting>.Instance.GetGameSound())
            return;
        AudioClip clip = Resources.Load<AudioClip>(defaultPath + Path.GetFileNameWithoutExtension(name));
        if (clip != null)
            mAudioSource.PlayOneShot(clip);
    }
}
