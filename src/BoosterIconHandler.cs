/*
 * Shows a fill icon for one booster type, set to the fraction of its duration still remaining, and
 * hides the icon once that fraction is 1% or less.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoosterIconHandler : RGMonoBehaviour
{
    [SerializeField] private Image fill;
    [SerializeField] private BoosterType type;

    private IdleBoosterDetails booster;

    public void Initialize()
    {
        booster = MarketManager.Instance.GetBoosterWithType(type);
    }

    public void UpdateIcon()
    {
        var fillAmount =  CalculateFill();
        fill.fillAmount = fillAmount;
        gameObject.SetActive(fillAmount > 0.01f );
    }

    private float CalculateFill()
    {
        // Remaining time can exceed one duration after extensions, so the fill is capped at 1.
        if (booster.TimeLeft.TotalSeconds > booster.Setup.TimeAdd)
            return 1;

        var numerator = (float) booster.TimeLeft.TotalMilliseconds;
        var denominator = booster.Setup.TimeAdd * 1000;
        return numerator / denominator;
    }

}
