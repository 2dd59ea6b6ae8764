/*
 * Animates a hammer machine by rotating hammerRoot instead of moving body parts. A parameter t
 * runs from 1 (raised, −35°) down to 0 (struck, 2°) and back up again, advanced each physics step
 * by the base FixedUpdate. A tap drives the stroke down at a fixed speed. Without a tap, the
 * hammer only strikes by itself when the speed upgrade is bought or the ManagerFrenzy booster is
 * active. Each end of travel reverses direction and may play haptics and sound.
 */
using GarnoNo;
using GarnoNo.Haptic;
using UnityEngine;

public class MachineHammerMoving : MachineMoving
{
    #region Constant Variables

    [SerializeField] private Transform hammerRoot;

    #endregion
    
    #region Local Variables

    private float minimumRotation = 2f;
    private float maximumRotation = -35f;
    
    private float t = 1f;
    private float speedMultiplier = 0.26f;
    #endregion

    
    #region MachineMoving Methods

    protected override void Init()
    {
        t = 1f;
        IsGoingDown = true;
        hammerRoot.rotation = Quaternion.Euler(0f, 0f, maximumRotation);
    }

    protected override void MachineMovement()
    {
        // Position
        if (IsGoingDown)
        {
            if (pressTap)
            {
                // The tap speed is 15 × 2 × 0.26 = 7.8 units of t per second, divided by
                // MinusFactor, so a full stroke takes about 0.13 s.
                t += -(Time.fixedDeltaTime * (15f / MinusFactor) * 2f * speedMultiplier);
            }
            else if (MonoSingleton<MarketManager>.Instance
                         .GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, factory.FloorNumber)
                         .CurrentLevel > 0
                     || MonoSingleton<MarketManager>.Instance.IsBoosterActive(BoosterType.ManagerFrenzy))
            {
                t += -(Time.fixedDeltaTime * (GetSpeedOfMachine() / MinusFactor) * 2f * speedMultiplier);
            }
        }
        else
        {
            t += Time.fixedDeltaTime * (GetSpeedOfMachine()) * speedMultiplier;
        }

        // At the bottom the tap ends and the hammer starts rising. Feedback plays only for the
        // active factory while the camera is not zoomed out.
        if (t < 0)
        {
            pressTap = false;
            IsGoingDown = false;
            t = 0;
            if (MonoSingleton<FactoryManager>.Instance.ActiveFactory == factory &&
                !MonoSingleton<GameManager>.Instance.CameraZoomHandler.IsZoomedOut)
            {
                RubyHapticManager.Haptic(HapticTypes.LightImpact, false);
                SoundManager.PlaySound(AudioTypes.Machine2Stop);
            }
        }
        else if (t > 1)
        {
            IsGoingDown = true;
            t = 1;
            var _isMachineSpeedsUpgradeAvailable =
                MonoSingleton<MarketManager>.Instance
                    .GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, factory.FloorNumber)
                    .CurrentLevel > 0;
            if (MonoSingleton<FactoryManager>.Instance.ActiveFactory == factory &&
                !MonoSingleton<GameManager>.Instance.CameraZoomHandler.IsZoomedOut && _isMachineSpeedsUpgradeAvailable)
            {
                SoundManager.PlaySound(AudioTypes.Machine2Start);
            }
        }

        float _easedT = Ease.EaseOutCubic(0f, 1f, t);
        // Tapped strokes follow t linearly; all other strokes use the cubic ease-out.
        float _progress = pressTap ? t : _easedT;
        float _angle = Mathf.Lerp(minimumRotation, maximumRotation, _progress);
        hammerRoot.rotation = Quaternion.Euler(0f, 0f, _angle);
    }

    /// <summary>
    /// Unlike the base version, only bottomCrasher is scaled and minPositionBody is left unchanged.
    /// </summary>
    public override void UpdateMachineSize()
    {
        var machineSize = MonoSingleton<MarketManager>.Instance.GetMachineSize(factory.FloorNumber);
        var _sqrtMachineSize = Mathf.Sqrt(machineSize);

        bottomCrasher.localScale = Vector3.one * _sqrtMachineSize;
    }

    #endregion
}
