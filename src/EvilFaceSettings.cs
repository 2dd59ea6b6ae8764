/*
 * Holds tunable timings, alpha range, rotation range, scales and wait ranges for a face built from
 * eye and mouth sprites. The asset contains data only and no logic.
 */
using UnityEngine;

public class EvilFaceSettings : ScriptableObject
{
    public Sprite[] Eyes;
    public Sprite[] Mouths;

    public float FadeInTime = 1f;
    public float EyesWidenTime = 1f;
    public float MouthAnimationTime = 2f;
    public int MouthAnimationLoopAmount = 3;
    public float EyesShrinkTime = 1f;
    public float FadeOutTime = 1f;
    public float WaitBetweenFades = 0.5f;

    [Space]
    public float MinAlpha = 0.3f;
    public float MaxAlpha = 0.85f;
    public float RotationRange = 30f;
    public float EyeScaleMax = 1.2f;
    public float MouthScaleMax = 1.2f;
    public float GeneralScaleMin = 0.5f;
    public float GeneralScaleMax = 1f;

    public float WaitTimeMin = 5f;
    public float WaitTimeMax = 10f;
}
