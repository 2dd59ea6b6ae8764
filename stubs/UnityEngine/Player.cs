// Stand-in for the phone that runs the game (the stand-in's own name, no Unity type): scenes, frames, input, screen.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// One API for the tests and the console. Every call runs on the main loop: a frame is 1/60 s of real time, and
    /// task continuations queued during a frame run at the start of the next one.
    /// </summary>
    public static class Player
    {
        static Player()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>Where Debug lines ("log: ...") and the console's answers go.</summary>
        public static TextWriter Out { get; set; } = Console.Out;

        public static void Register(string name, Action build) => World.scenes[name] = build;

        /// <summary>Makes the object and its children a template (prefab): outside the scene, cloned by Instantiate.</summary>
        public static void Template(GameObject template) => World.Template(template);

        /// <summary>Destroys everything (DontDestroyOnLoad objects too), sets time to zero and builds the scene.</summary>
        public static void Load(string name) => OnMain(() => Host.Reset(name));

        /// <summary>An empty world at time zero, input cleared; PlayerPrefs read their file again at next use.</summary>
        public static void Reset() => OnMain(() => Host.Reset(null));

        public static void Frame() => OnMain(World.RunFrame);

        /// <summary>Seconds of frames, 60 a second whatever the time scale.</summary>
        public static void Wait(float seconds) => OnMain(() => Host.Wait(seconds));

        /// <summary>A touch on the screen (not on a control): pointer down one frame, up the next.</summary>
        public static void Tap() => OnMain(Host.Tap);

        public static void Flick(bool up) => OnMain(() => Host.Flick(up));
        public static bool Click(string name) => OnMain(() => Host.Click(name));
        public static bool Hold(string name, float seconds) => OnMain(() => Host.Click(name, seconds));

        /// <summary>Sets a Toggle (true/false/1/0/on/off), Dropdown (index) or InputField (text) and raises its events.</summary>
        public static bool Set(string name, string value) => OnMain(() => Host.Set(name, value));

        public static void Key(KeyCode code) => OnMain(() => Host.Key(code));
        public static void Pause() => OnMain(() => World.Broadcast("OnApplicationPause", true, true));
        public static void Resume() => OnMain(Host.Resume);

        /// <summary>OnApplicationQuit to every active behaviour, then PlayerPrefs are saved.</summary>
        public static void Quit() => OnMain(Host.Quit);

        /// <summary>Every active text ("text PATH: TEXT") and button ("button PATH interactable|disabled"), in hierarchy order.</summary>
        public static string Screen() => Host.Dump();

        /// <summary>The active scene object named name or whose path ends with "/name"; "name#2" is the second match.</summary>
        public static GameObject Find(string name) => Host.Find(name);

        /// <summary>Reads commands a line at a time until quit or the end of input, then quits.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            Out = output;
            Host.Run(input);
            output.Flush();
        }

        private static void OnMain(Action action) => World.scheduler.Run(action);

        private static bool OnMain(Func<bool> action)
        {
            bool result = false;
            World.scheduler.Run(() => result = action());
            return result;
        }
    }
}
