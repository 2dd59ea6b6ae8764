/*
 * A pooled wrapper around one AudioSource. Play sets the clip and mixer group and starts playback;
 * for non-looping clips, a coroutine waits until playback stops and then deactivates the object.
 * Loop returns this so calls can be chained, and CleanUp turns looping off so a reused object
 * doesn't inherit it.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Audio;

using GarnoNo;

[RequireComponent(typeof(AudioSource))]
public class SoundObject : PoolableObject
{
    public AudioTypes AudioType;

    /// <summary>
    /// Looked up on first use and cached.
    /// </summary>
    AudioSource source { get { return _source ?? (_source = GetComponent<AudioSource>()); } }
    private AudioSource _source;

    public AudioClip Clip
    {
        get { return source.clip; }
        set { source.clip = value; }
    }

    public AudioMixerGroup Group
    {
        get { return source.outputAudioMixerGroup; }
        set { source.outputAudioMixerGroup = value; }
    }

    public float volume
    {
        get { return source.volume; }
        set { source.volume = value; }
    }

    public float pitch
    {
        get { return source.pitch; }
        set { source.pitch = value; }
    }

    public void Play(AudioClip clip, AudioMixerGroup group)
    {
        Clip = clip;
        Group = group;
        source.Play();

        // Looping sounds get no cleanup routine and stay active until Stop is called.
        if (!source.loop)
        {
            StartCoroutine(CleanupRoutine());
        }
    }

    public void Stop()
    {
        source.Stop();
        Deactivate();
    }

    IEnumerator CleanupRoutine()
    {
        // Waits one frame first, so isPlaying is read after playback has begun.
        yield return null;
        while (source.isPlaying)
        {
            yield return null;
        }
        Deactivate();
    }

    public override void CleanUp()
    {
        Loop(false);
    }

    public override void Init()
    {
    }

    public void VolumeControl(float newVolume)
    {
        volume = newVolume;
    }

    public SoundObject Loop(bool loop)
    {
        source.loop = loop;

        return this;
    }
}
