/*
 * Drives a pipe machine's body up and down each fixed step. t runs from 0 to 1 while rising and
 * back toward 0 while going down, and it flips direction at each end with stop and start feedback
 * when this factory is active and zoomed in. The descent only advances on a tap, or when a speed
 * upgrade or the manager frenzy booster is active; otherwise the body waits at the top.
 */
using UnityEngine;
using GarnoNo;
using GarnoNo.Haptic;

public class PipeMachine : MachineMoving
{
    /// <summary>
    /// Normalized travel: 0 puts the body at minPositionBody and 1 puts it at maxPositionBody.
    /// </summary>
    private float t;
    protected float maxPositionBody = -0.2f;
    private float speedMultiplier = 0.26f;

    protected override void Init()
    {
        minPositionBody = -3.4f;
    }

    protected override void MachineMovement()
    {
        if (IsGoingDown)
        {
            if (pressTap)
            {
                t += -(Time.fixedDeltaTime * (17f / MinusFactor) * 2f * speedMultiplier);
            }
            else if (MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, factory.FloorNumber).CurrentLevel > 0 ||
                MonoSingleton<MarketManager>.Instance.IsBoosterActive(BoosterType.ManagerFrenzy))
            {
                t += -(Time.fixedDeltaTime * (GetSpeedOfMachine() * multiplier / MinusFactor) * 2f * speedMultiplier);
            }
        }
        else
        {
            // E.g. with speed times multiplier at 1, t gains 0.26 per second, so a full rise takes
            // about 3.85 seconds.
            t += Time.fixedDeltaTime * GetSpeedOfMachine() * multiplier * speedMultiplier;
        }

        if (t < 0f)
        {
            pressTap = false;

            IsGoingDown = false;
            t = 0f;

            if (MonoSingleton<FactoryManager>.Instance.ActiveFactory == factory && !MonoSingleton<GameManager>.Instance.CameraZoomHandler.IsZoomedOut)
            {
                RubyHapticManager.Haptic(HapticTypes.LightImpact, false);
                SoundManager.PlaySound(AudioTypes.Machine3Stop, 1f);
            }
        }
        else if (t > 1f)
        {
            IsGoingDown = true;
            t = 1f;

            bool isLevelAvailable = MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, factory.FloorNumber).CurrentLevel > 0;

            if (MonoSingleton<FactoryManager>.Instance.ActiveFactory == factory && !MonoSingleton<GameManager>.Instance.CameraZoomHandler.IsZoomedOut && isLevelAvailable)
                SoundManager.PlaySound(AudioTypes.Machine3Start, 1f);
        }

        float easeT = Ease.EaseOutCirc(0f, 1f, t);
        // A tapped descent moves linearly and otherwise the eased curve shapes the motion; with
        // pressTap, t = 0.5 lands at Lerp(-3.4, -0.2, 0.5) = -1.8.
        float finalT = pressTap == false ? easeT : t;
        float yPos = Mathf.Lerp(minPositionBody, maxPositionBody, finalT);
        bodyPart.transform.localPosition = new Vector3(0f, yPos, 0f);
    }

    public override void UpdateMachineSize()
    {
        float value = MonoSingleton<MarketManager>.Instance.GetMachineSize(factory.FloorNumber);

        // Size is applied as a square root on each axis, so a size of 4 scales the crusher by 2.
        float sqRootValue = Mathf.Sqrt(value);

        bottomCrasher.localScale = Vector3.one * sqRootValue;
    }
}
