/*
 * Holds a min and max float as one Unity-serializable value.
 */
using System;

[Serializable]
public struct ProductLineIntervalBoundaries
{
    public float min;
    public float max;
}
