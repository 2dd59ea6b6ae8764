// Stand-in for the GameAnalytics SDK: records each event in a list and prints it as one line; no server.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Undefined,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }

    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public static class GameAnalytics
    {
        private static readonly List<string> events = new List<string>();

        /// <summary>Every event reported so far, in order, as printed (without the "GameAnalytics: " prefix).</summary>
        public static IReadOnlyList<string> Events => events;

        public static void Initialize()
        {
            Debug.Log("GameAnalytics: initialised");
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Report(FormattableString.Invariant($"design {eventName} {eventValue}"));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Report($"progression {progressionStatus} {progression01}:{progression02}:{progression03} {score}");
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            Report($"error {severity} {message}");
        }

        private static void Report(string text)
        {
            events.Add(text);
            Debug.Log("GameAnalytics: " + text);
        }
    }
}
