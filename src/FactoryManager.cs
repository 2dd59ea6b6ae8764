/*
 * Singleton that holds the floors, tracks which one is viewed, and eases the camera between them.
 * A nonzero custom factory number from ABManager pins the game to floor number minus one and
 * blocks floor changes. Otherwise the floor list is trimmed to the product list length. Update
 * turns flick input into floor steps, forwards screen taps to the active floor's machine, and
 * moves the camera. Special item crushes from floors are relayed, and special spawns go to the
 * active floor or to floor 0.
 */
using GarnoNo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class FactoryManager : MonoSingleton<FactoryManager>
{
    /// <summary>
    /// Backing field only; it is ignored while a custom factory number is set.
    /// </summary>
    private int targetFloor = 0;
    public UnityAction<int> OnFloorChange;
    public UnityAction OnSpecialProductCrush;
    public UnityAction OnMachineSpeedUpgrade;

    [SerializeField] private List<Factory> factories;

    private float moveTimer = 0;
    [SerializeField] private float moveAnimTime = 1;
    private Vector3 startPosition;
    private bool isMoving;
    [SerializeField] private Transform cameraTransform;
    [SerializeField] private FloorMarketHandler floorMarket;
    [SerializeField] private CameraZoomHandler zoomHandler;
    public IdleProductDetails SpecialProductDetails;
    private FactorySetup factorySetup;
    private bool dontChangeFloor;

    public int TargetFloor
    {
        // A custom number of 3 gives floor 2, whatever the stored value is.
        get => MonoSingleton<ABManager>.Instance.CustomFactoryNumber != 0
            ? MonoSingleton<ABManager>.Instance.CustomFactoryNumber - 1
            : targetFloor;
        private set => targetFloor = value;
    }

    /// <summary>
    /// Indexes the floor list by TargetFloor, so TargetFloor must stay within the list bounds.
    /// </summary>
    public Factory ActiveFactory => factories[TargetFloor];
    public FactorySetup FactorySetup => MonoSingleton<ABManager>.Instance.GetFactorySetup();

    public int NumberOfFloors => factories.Count;

    private void Awake()
    {
        if (MonoSingleton<ABManager>.Instance.CustomFactoryNumber != 0)
        {
            // In custom mode only that floor is activated, the list is not trimmed, and its
            // OnSpecialItemCrush is not relayed.
            factories[MonoSingleton<ABManager>.Instance.CustomFactoryNumber - 1].gameObject.SetActive(true);
        }
        else
        {
            // Keeps the first N floors, where N is the product list count, or fewer if the list is
            // shorter.
            factories = factories.Take(MonoSingleton<ABManager>.Instance.GetProductList().Count).ToList();
            foreach (var factory in factories)
            {
                factory.gameObject.SetActive(true);
                factory.OnSpecialItemCrush += FactoryOnSpecialProductCrush;
            }
        }
    }

    private void Start()
    {
        if (MonoSingleton<ABManager>.Instance.CustomFactoryNumber != 0)
        {
            int floor = MonoSingleton<ABManager>.Instance.CustomFactoryNumber - 1;
            // Unlocks the pinned floor without animation and snaps the camera to it.
            factories[floor].UnlockFactory(false);
            TargetFloor = floor;
            cameraTransform.position = ActiveFactory.transform.position;
        }

        if (MonoSingleton<ABManager>.Instance.FirebaseConfigDetails.IsFactoriesUnlocked)
        {
            foreach (var factory in factories)
            {
                factory.UnlockFactory(false);
            }
        }

        MonoSingleton<GameManager>.Instance.OnSpecialProductSpawn += SpawnSpecialProduct;
    }

    public void SetFloor(int floor, bool allowSameFloor = false)
    {
        if (MonoSingleton<ABManager>.Instance.CustomFactoryNumber != 0)
        {
            return;
        }

        // Requests for the floor already targeted are ignored unless allowSameFloor is true.
        if ((allowSameFloor || TargetFloor != floor))
        {
            TargetFloor = floor;
            StartMoving();
        }
    }

    private void ChangeFloor(int dir)
    {
        if (MonoSingleton<ABManager>.Instance.CustomFactoryNumber != 0)
        {
            return;
        }

        // Clamped at both ends. For example, floor 0 with dir -1 becomes -1, is clamped back to 0,
        // and no camera move starts.
        TargetFloor += dir;
        if (TargetFloor < 0)
        {
            TargetFloor = 0;
        }
        else if (TargetFloor >= factories.Count)
        {
            TargetFloor = factories.Count - 1;
        }
        else
        {
            StartMoving();
        }
    }

    private void Update()
    {
        // Flicks are ignored during any zoom or while LockFlick is on; an up flick goes to the
        // lower index.
        if (!zoomHandler.IsAnyZoomInProgress && !dontChangeFloor)
        {
            if (InputManager.UpFlick)
            {
                ChangeFloor(-1);
            }

            if (InputManager.DownFlick)
            {
                ChangeFloor(1);
            }
        }

        // Taps reach the machine even while flicks are locked.
        if (InputManager.ScreenTouchDown)
        {
            ActiveFactory.GetMachine().TapOnMachine();
        }

        HandleMovement();
    }

    private void StartMoving()
    {
        // The floor market rises for an unlocked floor and lowers for a locked one.
        OnFloorChange?.Invoke(TargetFloor);
        if (ActiveFactory.IsFactoryUnlocked)
        {
            floorMarket.MoveUp();
        }
        else
        {
            floorMarket.MoveDown();
        }

        // Starts from the camera's current position, so an interrupted move continues smoothly
        // from where the camera is.
        startPosition = cameraTransform.position;
        isMoving = true;
        moveTimer = 0;
    }

    private void HandleMovement()
    {
        if (isMoving)
        {
            moveTimer += TimeManager.DeltaTime;
            // lerpVal can exceed 1 on the final frame; the camera is then snapped exactly onto the
            // target.
            float lerpVal = moveTimer / moveAnimTime;
            float t = Ease.EaseOutSine(0, 1, lerpVal);
            cameraTransform.position = Vector3.Lerp(startPosition, ActiveFactory.transform.position, t);
            if (moveTimer >= moveAnimTime)
            {
                moveTimer = 0;
                isMoving = false;
                cameraTransform.position = ActiveFactory.transform.position;
            }
        }
    }

    public void HandleZoomFloorCanvases(bool interactible, bool blockRaycast)
    {
        foreach (var factory in factories)
        {
            factory.HandleZoomFloorCanvas(interactible, blockRaycast);
        }
    }

    public void SpawnSpecialProduct(bool isFirstSpawn = true)
    {
        // Falls back to floor 0 when the viewed floor is locked.
        Factory activeFactory = ActiveFactory.IsFactoryUnlocked ? ActiveFactory : factories[0];
        activeFactory.GetProductionFactory().SpawnSpecialProduct(isFirstSpawn);
    }

    private void FactoryOnSpecialProductCrush()
    {
        OnSpecialProductCrush?.Invoke();
    }

    public void LockFlick(bool isLocked)
    {
        // While true, Update skips flick-based floor changes.
        dontChangeFloor = isLocked;
    }
}
