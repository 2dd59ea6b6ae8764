// Stand-in for the Adjust attribution SDK: records each tracked event and prints it as one line; no server.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        internal readonly string EventToken;

        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }
    }

    public static class Adjust
    {
        private static readonly List<string> trackedEvents = new List<string>();

        /// <summary>The tokens of every event tracked so far, in order.</summary>
        public static IReadOnlyList<string> TrackedEvents => trackedEvents;

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            trackedEvents.Add(adjustEvent.EventToken);
            Debug.Log("Adjust: event " + adjustEvent.EventToken);
        }
    }
}
