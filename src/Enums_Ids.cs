/*
 * Booster kinds and states; BoosterState values also feed Animator "State" integers.
 */
using UnityEngine;

public enum BoosterType
{
    WorkFaster, LevelFaster, ManagerFrenzy, OfflineBoost
}

public enum BoosterState
{
    Ready, Active, Inactive
}

public enum ColorValues
{
    R, G, B, A, Hue, Saturation, Value
}
