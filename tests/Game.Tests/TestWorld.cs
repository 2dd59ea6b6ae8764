using System;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// An empty world with a fresh prefs file, the main scene loaded as the start does, and what a player reads off it.
/// </summary>
internal static class TestWorld
{
    /// <summary>Everything the game printed ("log: ..." lines) since the last Fresh.</summary>
    public static StringWriter Log { get; private set; }

    public static void Fresh()
    {
        Log = new StringWriter();
        Player.Out = Log;
        string path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", path);
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_PATH", null);
        SetStatic(typeof(Firebase.RemoteConfig.FirebaseRemoteConfig), "current", new System.Collections.Generic.Dictionary<string, string>());
        Player.Reset();
        SetStatic(typeof(OfflineTimer), "isTimestampLoaded", false);
    }

    /// <summary>A new player: no prefs file.</summary>
    public static void NewPlayer()
    {
        Fresh();
        Start();
    }

    /// <summary>
    /// A returning player (tutorial finished, the egg bought, 1000 currency) with the given prefs on top, each
    /// "int:", "float:" or "string:" before its key, e.g. ("int:UserLevel", 3).
    /// </summary>
    public static void Returning(params (string Key, object Value)[] prefs)
    {
        Fresh();
        PlayerPrefs.SetInt(TutorialKey("tutorialStepKey"), (int)TutorialStep.Finished);
        PlayerPrefs.SetInt("EggProduct", 0);
        PlayerPrefs.SetString("Currency", "1000");
        foreach ((string key, object value) in prefs)
        {
            string name = key.Substring(key.IndexOf(':') + 1);
            if (value is int number)
            {
                PlayerPrefs.SetInt(name, number);
            }
            else if (value is float real)
            {
                PlayerPrefs.SetFloat(name, real);
            }
            else
            {
                PlayerPrefs.SetString(name, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        PlayerPrefs.Save();
        Player.Reset();
        Start();
    }

    /// <summary>Quits, saving the prefs, and starts the game again on them.</summary>
    public static void Restart()
    {
        Player.Quit();
        Player.Reset();
        SetStatic(typeof(OfflineTimer), "isTimestampLoaded", false);
        Start();
    }

    private static void Start()
    {
        Player.Register(MainScene.Name, MainScene.Build);
        Player.Load(MainScene.Name);
        Player.Wait(3);
    }

    /// <summary>The text shown by the active object name (a path end, as the console takes it).</summary>
    public static string Text(string name)
    {
        GameObject shown = Player.Find(name);
        Assert.True(shown != null, name + " is not shown");
        return shown.GetComponent<TMP_Text>() is TMP_Text tmp ? tmp.text : shown.GetComponent<Text>().text;
    }

    public static void Taps(int count, float gap)
    {
        for (int i = 0; i < count; i++)
        {
            Player.Tap();
            Player.Wait(gap);
        }
    }

    /// <summary>
    /// Runs the action in the next frame's Update, on the main loop, so that the tasks it starts continue there.
    /// </summary>
    public static void OnMain(Action action)
    {
        new GameObject("Runner").AddComponent<Runner>().Action = action;
        Player.Frame();
    }

    /// <summary>A key TutorialManager saves under, taken from the class so that no test spells it.</summary>
    public static string TutorialKey(string field)
    {
        return (string)typeof(TutorialManager).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
    }

    /// <summary>What a new process forgets: the game's cached offline stamp, a new install's activated remote values.</summary>
    private static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
    }
}

internal class Runner : MonoBehaviour
{
    public Action Action;

    private void Update()
    {
        Action();
        Destroy(gameObject);
    }
}
