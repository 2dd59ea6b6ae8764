using UnityEngine;

namespace GarnoNo.Haptic
{
    /// <summary>
    /// Haptic feedback through the device's vibrator, unless the saved setting turns it off.
    /// </summary>
    public static class RubyHapticManager
    {
        private const string HapticSettingKey = "hapticSetting";

        /// <summary>
        /// Saved; a missing key reads as enabled.
        /// </summary>
        public static bool IsDisabled
        {
            get => PlayerPrefs.GetInt(HapticSettingKey, 0) == 1;
            set => PlayerPrefs.SetInt(HapticSettingKey, value ? 1 : 0);
        }

        /// <summary>
        /// The device has one vibration, so every type and the fallback flag give the same buzz.
        /// </summary>
        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false)
        {
            if (IsDisabled)
            {
                return;
            }

            Handheld.Vibrate();
        }
    }
}
