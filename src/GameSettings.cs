/*
 * Shared tunables: the locked product material, the offline-earnings multiplier, collect odds and
 * bonus crush timings.
 */
using UnityEngine;

public class GameSettings : ScriptableObject
{
    public Material ProductMatLocked;

    /// <summary>
    /// The float literal is widened to double, so the stored value is close to 0.88 but not exact.
    /// </summary>
    public double OfflineEarningsFinalMultiplier = .88f;

    public float CrushedItemsDisappearPoint = 10;
    public float QuadCollectOdds = .1f;
    public float TripleCollectOdds = .3f;
    public float DoubleCollectOdds = .6f;

    public float BonusItemCrushSlowMotionTime = 1f;
    public float BonusItemCrushPopupWaitTime = 0.5f;
    public float BonusItemCrushPopupAnimTime = 1f;


}
