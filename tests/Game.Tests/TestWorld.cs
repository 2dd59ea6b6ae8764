using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// An empty world with a fresh prefs file, and a way to fill serialized fields as the scene data does.
/// </summary>
internal static class TestWorld
{
    public static void Fresh()
    {
        string path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", path);
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_PATH", null);
        Player.Reset();
    }

    /// <summary>
    /// Runs the action in the next frame's Update, on the main loop, so that the tasks it starts continue there.
    /// </summary>
    public static void OnMain(Action action)
    {
        new GameObject("Runner").AddComponent<Runner>().Action = action;
        Player.Frame();
    }

    public static void Set(object target, string field, object value)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }

        throw new MissingFieldException(target.GetType().Name, field);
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
