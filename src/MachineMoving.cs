/*
 * Base press-machine movement, run every physics step from FixedUpdate. The body moves down and up
 * on local Y, and the head moves with it only while within 1.65 units of the top crasher and
 * inside its local range. Passing the head's top turns the machine downward. Passing
 * minPositionBody ends a stroke: the tap flag clears and the machine rises, with feedback for the
 * active factory when the camera is not zoomed out. A tap forces a fixed-speed downward stroke;
 * otherwise, going down needs the speed upgrade or ManagerFrenzy. Subclasses override Init,
 * MachineMovement, sizing and the machine type.
 */
using GarnoNo;
using UnityEngine;

public class MachineMoving : RGMonoBehaviour
{
    public GameObject MachineSplashArea;
    public Transform MachineSplashTransform;
    
    #region Constant Variables

    [SerializeField] protected GameObject bodyPart;
    [SerializeField] protected GameObject headPart;
    [SerializeField] protected Transform bottomCrasher;
    [SerializeField] protected Transform topCrasher;
    [SerializeField] protected Factory factory;
    #endregion

    #region Local Variables

    private bool didUpdate = false;
    private float timer = 0;
    public bool LockedBecauseOfTutorial = false;
    
    protected bool pressTap = false;
    protected float minPositionBody = -4.5f;

    protected float minPositionHead = -2.21f;
    protected float maxPositionHead = -0.7f;

    private bool willUpdate = true;

    public bool IsGoingDown { get; protected set; }
    public int MinusFactor = 1;
    protected float multiplier = 1;
    #endregion

    private void Start()
    {
        // Sizing runs before Init so that minPositionBody is set before the first stroke.
        UpdateMachineSize();
        willUpdate = true;
        didUpdate = false;

        Init();
    }

    protected virtual void Init()
    {
    }

    void FixedUpdate()
    {
        MachineMovement();
    }

    //Move Machine.
    protected virtual void MachineMovement()
    {
        // A downward machine with no tap, upgrade or booster keeps 0 here and stays still.
        var _moveAmount = 0f;
        if (IsGoingDown)
        {
            if (pressTap)
            {
                // Example: with a 0.02 s fixed step and MinusFactor 1, the machine moves 0.6 units
                // per step.
                _moveAmount = -(Time.fixedDeltaTime * (15f / MinusFactor) * 2f);
            }
            else if (MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed,factory.FloorNumber).CurrentLevel > 0
                     || MonoSingleton<MarketManager>.Instance.IsBoosterActive(BoosterType.ManagerFrenzy))
            {
                _moveAmount = -(Time.fixedDeltaTime * (GetSpeedOfMachine() * multiplier / MinusFactor) * 2f);
            }
        }
        else
        {
            _moveAmount = Time.fixedDeltaTime * (GetSpeedOfMachine()) * multiplier;
        }

        if (Mathf.Abs(headPart.transform.position.y - topCrasher.position.y) < 1.65f)
        {
            if (headPart.transform.localPosition.y >= minPositionHead)
            {
                if (headPart.transform.localPosition.y <= maxPositionHead)
                {
                    var _newPositionForHeadPart = headPart.transform.localPosition.y + _moveAmount;
                    
                    if (_newPositionForHeadPart < minPositionHead)
                    {
                        // Kept 0.01 inside the range so the next step still passes the
                        // minPositionHead check.
                        _newPositionForHeadPart = minPositionHead + 0.01f;
                    }
                    else if (_newPositionForHeadPart > maxPositionHead)
                    {
                        IsGoingDown = true;

                        // Likewise kept 0.01 below the top so the maxPositionHead check keeps
                        // passing on later steps.
                        _newPositionForHeadPart = maxPositionHead - 0.01f;

                        var _isMachineSpeedsUpgradeAvailable =
                            MonoSingleton<MarketManager>.Instance
                                .GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, factory.FloorNumber)
                                .CurrentLevel > 0;

                        if (MonoSingleton<FactoryManager>.Instance.ActiveFactory == factory &&
                            !MonoSingleton<GameManager>.Instance.CameraZoomHandler.IsZoomedOut &&
                            _isMachineSpeedsUpgradeAvailable)
                        {
                            SoundManager.PlaySound(AudioTypes.MachineStart);
                        }
                    }

                    headPart.transform.localPosition =
                        new Vector3(
                            0f,
                            _newPositionForHeadPart,
                            0f);
                }
            }
        }

        bodyPart.transform.localPosition = new Vector3(0f, bodyPart.transform.localPosition.y + _moveAmount, 0f);
        if (bodyPart.transform.localPosition.y < minPositionBody)
        {
            bodyPart.transform.localPosition = new Vector3(0f, minPositionBody, 0f);
            pressTap = false;
            IsGoingDown = false;
            if (MonoSingleton<FactoryManager>.Instance.ActiveFactory == factory &&
                !MonoSingleton<GameManager>.Instance.CameraZoomHandler.IsZoomedOut)
            {
                GarnoNo.Haptic.RubyHapticManager.Haptic(GarnoNo.Haptic.HapticTypes.LightImpact, false);
                SoundManager.PlaySound(AudioTypes.MachineStop);
            }
        }
    }

    protected virtual float GetSpeedOfMachine()
    {
        return MonoSingleton<MarketManager>.Instance.GetMachineSpeed(factory.FloorNumber);
    }

    //Call in trigger stay.
    public virtual void TriggerStay(Collider2D collision)
    {
    }

    public virtual void UpdateMachineSize()
    {
        var _machineSize =
            MonoSingleton<MarketManager>.Instance.GetMachineSize(factory.FloorNumber);
        CalculateSize(_machineSize);
    }

    protected void CalculateSize(float machineSize)
    {
        // Scale is the square root of the size, so area grows in step with size; size 4 gives
        // scale 2.
        var _sqrtMachineSize = Mathf.Sqrt(machineSize);
        topCrasher.localScale = Vector3.one * _sqrtMachineSize;
        bottomCrasher.localScale = Vector3.one * _sqrtMachineSize;

        AdjustMinPositionBody(machineSize);
    }

    private void AdjustMinPositionBody(float machineSize)
    {
        // Size 1 keeps the floor at −4.5. Size 10 gives (9/45) × 50 = 10, which moves the floor to
        // 5.5.
        var _factor = machineSize - 1;
        _factor /= 45f;
        var _addAmount = _factor * 50;
        minPositionBody = -4.5f + _addAmount;
    }

    public virtual MachineType GetMachineType()
    {
        return MachineType.Hard;
    }

    /// <summary>
    /// Ignored while LockedBecauseOfTutorial is set. Otherwise it starts a tapped downward stroke,
    /// even if the machine is rising.
    /// </summary>
    public void TapOnMachine()
    {
        if (!LockedBecauseOfTutorial)
        {
            TutorialManager.OnFirstPressTapped();
            IsGoingDown = true;
            pressTap = true;
        }
    }

    void OnMultiplierComplete()
    {
        willUpdate = true;
        didUpdate = false;
    }
}
