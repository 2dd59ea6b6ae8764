// Stand-in for Unity's audio: AudioClip (a blank clip with a length), AudioSource (plays a clip for its length in real
// time), AudioListener (global volume) and UnityEngine.Audio.AudioMixerGroup (a blank mixer group).
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>A blank clip; its length defaults to 1 s.</summary>
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length = 1f;

        public float length
        {
            get => m_Length;
            set => m_Length = value;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = (float)lengthSamples / frequency };
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Audio ignores the time scale: a clip plays for length / |pitch| seconds of real time, a looping one until
    /// Stop; no clip never plays. Disabling the source stops it; enabling it plays its clip if playOnAwake.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_PlayOnAwake = true;

        [NonSerialized] private bool playing;
        [NonSerialized] private float playStart;

        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get => m_OutputAudioMixerGroup;
            set => m_OutputAudioMixerGroup = value;
        }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public float pitch
        {
            get => m_Pitch;
            set => m_Pitch = value;
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public bool mute
        {
            get => m_Mute;
            set => m_Mute = value;
        }

        public bool playOnAwake
        {
            get => m_PlayOnAwake;
            set => m_PlayOnAwake = value;
        }

        public bool isPlaying
        {
            get
            {
                return playing && m_Clip != null
                    && (m_Loop || Time.unscaledTime - playStart < m_Clip.length / Mathf.Abs(m_Pitch));
            }
        }

        public void Play()
        {
            playing = true;
            playStart = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            playing = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
