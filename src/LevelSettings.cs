/*
 * Level cap and experience settings; the 1.2f literal is widened from float to double.
 */
using UnityEngine;

public class LevelSettings : ScriptableObject
{
    public int MaximumLevel = 500;

    [Header("Level Exp Value Settings")]
    public double LevelExpMultiplier = 1.2f;
    public ulong LevelBaseExp = 100;
}
