// Stand-in for Unity's device services: Time, Input, Screen, Application, Debug, Handheld, Social, SceneManager.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>A frame is 1/60 s of real time; scaled time runs timeScale times as fast. Inside a fixed step time and deltaTime are the fixed ones.</summary>
    public static class Time
    {
        internal static double now;
        internal static double unscaledNow;
        internal static double fixedNow;
        internal static double delta;
        internal static bool inFixed;
        private static float scale = 1;

        public static float time => (float)(inFixed ? fixedNow : now);
        public static float deltaTime => inFixed ? fixedDeltaTime : (float)delta;
        public static float unscaledTime => (float)unscaledNow;
        public static float unscaledDeltaTime => (float)World.FrameTime;
        public static float realtimeSinceStartup => (float)unscaledNow;
        public static float fixedTime => (float)fixedNow;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0, value);
        }

        internal static void Reset()
        {
            now = unscaledNow = fixedNow = delta = 0;
            frameCount = 0;
            scale = 1;
            fixedDeltaTime = 0.02f;
        }
    }

    /// <summary>Pointer (mouse button 0, no touches) and keys as the host sets them; down and up last one frame.</summary>
    public static class Input
    {
        internal static bool down;
        internal static bool held;
        internal static bool up;
        internal static Vector3 pointer = new Vector3(540, 960, 0);
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition => pointer;
        public static int touchCount => 0;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        internal static void EndFrame()
        {
            down = up = false;
            keys.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            held = false;
            pointer = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        internal static bool quitRequested;

        public static string version => "1.0";
        public static string identifier => "com.example.idlegame";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        /// <summary>The host ends the session after the current command (OnApplicationQuit, prefs saved).</summary>
        public static void Quit() => quitRequested = true;
    }

    /// <summary>Every line goes to the host's writer as "log: text".</summary>
    public static class Debug
    {
        private static readonly object gate = new object();

        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Log(message);
        public static void LogException(Exception exception) => Log(exception);

        public static void Log(object message)
        {
            lock (gate)
            {
                Player.Out.WriteLine("log: " + (message ?? "Null"));
            }
        }
    }

    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("Handheld.Vibrate");
    }

    /// <summary>The phone's game service: the player signs in at once; scores and the leaderboard are printed.</summary>
    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("Social.Authenticate: signed in");
                callback?.Invoke(true);
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();
        public static void ShowLeaderboardUI() => Debug.Log("Social.ShowLeaderboardUI");

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore " + score + " to " + board);
            callback?.Invoke(true);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of this frame the scene's objects are destroyed (not DontDestroyOnLoad ones) and it is built again.</summary>
        public static void LoadScene(string sceneName) => World.RequestLoad(sceneName);
    }
}
