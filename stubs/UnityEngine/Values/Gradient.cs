// Stand-in for Unity's Gradient: colour and alpha keys blended linearly by Evaluate.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>Starts white and opaque, as Unity's does; the key arrays are copied in and out.</summary>
    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = Sorted(value, k => k.time);
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set => m_AlphaKeys = Sorted(value, k => k.time);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>
        /// Always blends linearly between neighbouring keys. Unity's Gradient also has a mode
        /// property whose Fixed setting steps from key to key without blending, and this stub lacks
        /// it.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Blend(m_ColorKeys, time, k => k.time, k => k.color, Color.LerpUnclamped);
            c.a = Blend(m_AlphaKeys, time, k => k.time, k => k.alpha, Mathf.LerpUnclamped);
            return c;
        }

        private static V Blend<K, V>(K[] keys, float time, Func<K, float> at, Func<K, V> value, Func<V, V, float, V> lerp)
        {
            if (time <= at(keys[0]))
            {
                return value(keys[0]);
            }

            for (int i = 1; i < keys.Length; i++)
            {
                if (time < at(keys[i]))
                {
                    return lerp(value(keys[i - 1]), value(keys[i]), (time - at(keys[i - 1])) / (at(keys[i]) - at(keys[i - 1])));
                }
            }

            return value(keys[keys.Length - 1]);
        }

        private static T[] Sorted<T>(T[] keys, Func<T, float> time)
        {
            T[] copy = (T[])keys.Clone();
            Array.Sort(copy, (p, q) => time(p).CompareTo(time(q)));
            return copy;
        }
    }
}
