using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// The game's scaled clock.
    /// </summary>
    public static class TimeManager
    {
        public static float DeltaTime => Time.deltaTime;

        public static float FixedDeltaTime => Time.fixedDeltaTime;
    }
}
