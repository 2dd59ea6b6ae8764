// Stand-in for Unity's ParticleSystem: no particles are simulated; it plays for its duration plus the particles'
// lifetime in scaled time (a looping one until stopped), and its main module writes through to it.
using System;

namespace UnityEngine
{
    /// <summary>Defaults (not Unity's): not looping, duration 1 s, start lifetime 1 s, so one Play lasts 2 s.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 1f;
        [SerializeField] private bool m_Looping;
        [SerializeField] private MinMaxCurve m_StartLifetime = 1f;
        [SerializeField] private MinMaxGradient m_StartColor = Color.white;

        [NonSerialized] private bool playing;
        [NonSerialized] private float playStart;

        public MainModule main => new MainModule(this);

        /// <summary>True from Play until Stop, or until duration plus start lifetime have passed when not looping.</summary>
        public bool isPlaying => playing && (m_Looping || Time.time - playStart < m_Duration + m_StartLifetime.constant);

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Family(withChildren))
            {
                system.playing = true;
                system.playStart = Time.time;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Family(withChildren))
            {
                system.playing = false;
            }
        }

        /// <summary>Removes the live particles: a system whose emission has ended stops at once.</summary>
        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem system in Family(withChildren))
            {
                if (!system.m_Looping && Time.time - system.playStart >= system.m_Duration)
                {
                    system.playing = false;
                }
            }
        }

        private ParticleSystem[] Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get => system.m_Duration;
                set => system.m_Duration = value;
            }

            public bool loop
            {
                get => system.m_Looping;
                set => system.m_Looping = value;
            }

            public MinMaxCurve startLifetime
            {
                get => system.m_StartLifetime;
                set => system.m_StartLifetime = value;
            }

            public MinMaxGradient startColor
            {
                get => system.m_StartColor;
                set => system.m_StartColor = value;
            }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
