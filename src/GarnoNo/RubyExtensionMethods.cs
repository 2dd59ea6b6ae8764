using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GarnoNo
{
    /// <summary>
    /// Extension methods used across the game.
    /// </summary>
    public static class RubyExtensionMethods
    {
        private static readonly string[] NumberSuffixes = { "", "K", "M", "B", "T", "Qa", "Qi" };

        /// <summary>
        /// Short form, cut (not rounded) to two decimals: 999 -> "999", 1234.5 -> "1.23K",
        /// 2500000 -> "2.5M".
        /// </summary>
        public static string AbbrivateNum(this double value)
        {
            int suffix = 0;
            while (Math.Abs(value) >= 1000 && suffix < NumberSuffixes.Length - 1)
            {
                value /= 1000;
                suffix++;
            }

            double cut = suffix == 0 ? Math.Floor(value) : Math.Floor(Math.Round(value * 100, 4)) / 100;
            return cut.ToString("0.##", CultureInfo.InvariantCulture) + NumberSuffixes[suffix];
        }

        public static T GetRandom<T>(this IList<T> list)
        {
            return list[Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Shuffles in place.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }

        public static Color ChangeAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        /// <summary>
        /// Sets the world position's y.
        /// </summary>
        public static void SetY(this Transform transform, float y)
        {
            Vector3 position = transform.position;
            position.y = y;
            transform.position = position;
        }

        /// <summary>
        /// Sets the world position's z.
        /// </summary>
        public static void SetZ(this Transform transform, float z)
        {
            Vector3 position = transform.position;
            position.z = z;
            transform.position = position;
        }

        /// <summary>
        /// Countdown text: "1:02:05" from an hour on, else "02:05".
        /// </summary>
        public static string TimeFormat(this TimeSpan time)
        {
            string minutesSeconds = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
            return time.TotalHours >= 1 ? (int)time.TotalHours + ":" + minutesSeconds : minutesSeconds;
        }

        /// <summary>
        /// Pushes the body away from position; the force falls off linearly to 0 at radius.
        /// </summary>
        public static void AddExplosionForce(this Rigidbody2D body, float force, Vector3 position, float radius)
        {
            Vector2 away = body.transform.position - position;
            float distance = away.magnitude;
            if (distance >= radius)
            {
                return;
            }

            body.AddForce(away.normalized * (force * (1 - distance / radius)));
        }
    }
}
