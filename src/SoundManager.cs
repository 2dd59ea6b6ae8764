/*
 * Plays sounds through pooled SoundObjects. An AudioTypes value indexes both the clip list and the
 * mixer-group list, so both lists must follow that enum's order. Mute is stored in PlayerPrefs and
 * sets the global AudioListener volume, and Start applies the stored value again.
 */
using System;

using UnityEngine;
using UnityEngine.Audio;

using GarnoNo;

/// <summary>
/// Non-generic subclasses give the inspector a concrete serializable list type.
/// </summary>
[Serializable] public class ReorderableList_AudioClip : ReorderableList<AudioClip> { }
[Serializable] public class ReorderableList_AudioMixerGroup : ReorderableList<AudioMixerGroup> { }

public class SoundManager : MonoSingleton<SoundManager>
{
    [SerializeField] private ReorderableList_AudioClip clips;
    [SerializeField] private ReorderableList_AudioMixerGroup groups;

    private const string SoundSettingKey = "soundSetting";

    public static bool Mute {
        get
        {
            return PlayerPrefs.GetInt(SoundSettingKey, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(SoundSettingKey, value ? 1 : 0);

            AudioListener.volume = value ? 0 : 1;
        }
    }

    void Awake()
    {
    }

    private void Start()
    {
        AudioListener.volume = Mute ? 0 : 1;
    }

    public static SoundObject PlaySound(AudioTypes sound, float pitch = 1f)
    {
        var index = (int)sound;
        // Each call takes a pooled object from ObjectPooler; for non-looping clips, the
        // SoundObject deactivates itself once playback ends.
        var soundObject = ObjectPooler.Instance.GetPooledObject<SoundObject>(String.Empty);
        soundObject.AudioType = sound;
        soundObject.transform.position = SoundManager.Instance.transform.position;
        soundObject.volume = 1f;
        soundObject.pitch = pitch;
        soundObject.Play(SoundManager.Instance.clips[index], SoundManager.Instance.groups[index]);
        return soundObject;
    }
}
