/*
 * Plays music and effects through the AudioSource on the same object, loading each clip from
 * Resources/Audio by name. Awake must run before any call, since it stores both the instance and
 * the source. Music replaces the source's clip, while one-shots leave it untouched.
 */
using UnityEngine;

public class audio_manager : MonoBehaviour
{
    public static audio_manager InstanceAudioManager;
    private AudioSource mAudioSource;

    private void Awake()
    {
        InstanceAudioManager = this;
        mAudioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Music plays clip Audio/name on the one AudioSource, replacing the last.
    /// </summary>
    public void PlayBGM(string name, bool loop)
    {
        mAudioSource.clip = Resources.Load("Audio/" + name, typeof(AudioClip)) as AudioClip;
        mAudioSource.loop = loop;
        mAudioSource.Play();
    }

    public void PlayMainBGM()
    {
        PlayBGM("main", true);
    }

    public void PlayAudio(string name)
    {
        mAudioSource.PlayOneShot(Resources.Load("Audio/" + name, typeof(AudioClip)) as AudioClip);
    }
}
