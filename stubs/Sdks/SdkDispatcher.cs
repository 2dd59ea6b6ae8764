// Stand-in for the SDKs' native callback path: runs the SDK stand-ins' callbacks on the main loop on later frames.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class SdkDispatcher : MonoBehaviour
{
    private static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
    private static SdkDispatcher instance;

    /// <summary>
    /// Runs the first step on a later frame than this one, each further step one frame after the one before.
    /// </summary>
    public static void Later(params Action[] steps)
    {
        Later(steps, 0);
    }

    private static void Later(Action[] steps, int index)
    {
        if (instance == null)
        {
            // Only a reset of the whole world destroys the holder; callbacks meant for that world are dropped with it.
            queue.Clear();
            var holder = new GameObject("SdkDispatcher");
            DontDestroyOnLoad(holder);
            instance = holder.AddComponent<SdkDispatcher>();
        }

        queue.Add(new KeyValuePair<int, Action>(Time.frameCount, () =>
        {
            if (index + 1 < steps.Length)
            {
                Later(steps, index + 1);
            }

            steps[index]();
        }));
    }

    private void Update()
    {
        // Entries queued during this frame (also by the steps run here) wait for the next one.
        var frame = Time.frameCount;
        var i = 0;
        while (i < queue.Count)
        {
            var entry = queue[i];
            if (entry.Key == frame)
            {
                i++;
                continue;
            }

            queue.RemoveAt(i);
            entry.Value();
        }
    }
}
