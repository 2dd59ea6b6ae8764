using System;
using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Small maths and device helpers.
    /// </summary>
    public static class Helper
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// True on notch devices, whose safe area is shorter than the screen.
        /// </summary>
        public static bool IsIPhoneX => Screen.safeArea.height < Screen.height;

        /// <summary>
        /// Wall-clock time since the Unix epoch, so saved values stay valid across launches.
        /// </summary>
        public static TimeSpan CurrentTimeSpan()
        {
            return DateTime.UtcNow - UnixEpoch;
        }

        public static double Lerp(double a, double b, float t)
        {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        /// <summary>
        /// Note the argument order: the bounds come first.
        /// </summary>
        public static double Clamp(double min, double max, double value)
        {
            return value < min ? min : value > max ? max : value;
        }
    }
}
