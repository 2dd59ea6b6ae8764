/*
 * Zooms an orthographic camera between a close and a wide size and crossfades two looping ambiance
 * sounds, factory and outside, to match. ZoomOut and ZoomIn set target fields and start one-second
 * eased coroutines that read them each frame. IsZoomedOut and IsZooming are shared by
 * ZoomButtonTap, which ignores taps mid-animation, and by the FactoryManager floor-change handler,
 * which forces a zoom in.
 */
using Firebase.RemoteConfig;
using GarnoNo;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class CameraZoomHandler : MonoBehaviour
{

    /// <summary>
    /// cameraRoot's Y when zoomed out, then the wide and close orthographic sizes; the close size
    /// equals the initial targetCameraSize.
    /// </summary>
    [SerializeField]
    private float zoomY = 17.3f;
    [SerializeField]
    private float zoomOutSize = 30f;
    [SerializeField]
    private float zoomInSize = 6.67f;
    [SerializeField]
    private Transform cameraRoot;
    [SerializeField]
    private FloorMarketHandler floorMarket;

    [SerializeField]
    private ZoomButton zoomButton;

    private Camera _camera;

    /// <summary>
    /// Looks up the Camera on this GameObject on first use and reuses it afterwards.
    /// </summary>
    private Camera camera
    {
        get
        {
            return _camera ?? (_camera = GetComponent<Camera>());
        }
    }

    /// <summary>
    /// IsZoomedOut turns true as soon as a zoom out starts and false only when a zoom in finishes;
    /// IsZooming spans the animation itself.
    /// </summary>
    public bool IsZoomedOut;
    public bool IsZooming;
    public bool IsAnyZoomInProgress
    {
        get
        {
            return IsZoomedOut || IsZooming;
        }
    }

    private float targetCameraSize = 6.67f;
    private float targetOutsideVolume = 1f;
    private float targetFactoryVolume = 1f;

    SoundObject factoryAmbiance;
    SoundObject outsideAmbiance;

    /// <summary>
    /// Volumes last applied to the sounds, so a new fade or a resume starts from them.
    /// </summary>
    float currentOutsideVolume;
    float currentFactoryVolume;
    int currentFloor;

    /// <summary>
    /// Both loops start together, factory at full and outside silent, matching the zoomed-in view.
    /// </summary>
    private void Start()
    {
        MonoSingleton<FactoryManager>.Instance.OnFloorChange += OnFloorChange;
        factoryAmbiance = SoundManager.PlaySound(AudioTypes.Factory1).Loop(true);
        outsideAmbiance = SoundManager.PlaySound(AudioTypes.Outside).Loop(true);
        currentFactoryVolume = 1f;
        currentOutsideVolume = 0f;
        factoryAmbiance.volume = currentFactoryVolume;
        outsideAmbiance.volume = currentOutsideVolume;
    }

    private void Update()
    {
        // The O key calls ZoomOut directly, without the checks in ZoomButtonTap.
        if (Input.GetKeyDown(KeyCode.O))
        {
            ZoomOut();
        }
    }

    private void OnFloorChange(int floor)
    {
        // While IsZoomedOut is set, which includes a zoom in that has not finished, a floor change
        // starts a zoom in from the current size.
        if (IsZoomedOut)
        {
            ZoomIn();
        }
        currentFloor = floor;
    }

    /// <summary>
    /// Fades size and both volumes from their current values over one second of TimeManager time,
    /// then snaps to the targets; e.g. going from 6.67 toward 30, an eased value of 0.5 gives size
    /// 18.335.
    /// </summary>
    private IEnumerator CameraSizeRoutine(bool isOut)
    {
        float timer = 0f;
        float animTime = 1f;
        float startSize = camera.orthographicSize;
        float startOutsideVolume = currentOutsideVolume;
        float startFactoryVolume = currentFactoryVolume;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;
            float easeT = Ease.EaseInOutSine(0f, 1f, t);
            camera.orthographicSize = Mathf.Lerp(startSize, targetCameraSize, easeT);
            currentFactoryVolume = Mathf.Lerp(startFactoryVolume, targetFactoryVolume, easeT);
            currentOutsideVolume = Mathf.Lerp(startOutsideVolume, targetOutsideVolume, easeT);
            factoryAmbiance.volume = currentFactoryVolume;
            outsideAmbiance.volume = currentOutsideVolume;
            yield return null;
        }

        camera.orthographicSize = targetCameraSize;
        currentFactoryVolume = targetFactoryVolume;
        currentOutsideVolume = targetOutsideVolume;
        factoryAmbiance.volume = currentFactoryVolume;
        outsideAmbiance.volume = currentOutsideVolume;
        // IsZoomedOut is settled only here, so a zoom in still reports out until its fade ends.
        IsZoomedOut = isOut;

        if (IsZoomedOut == false)
        {
            MonoSingleton<FactoryManager>.Instance.HandleZoomFloorCanvases(false, false);
        }
        else
        {
            MonoSingleton<FactoryManager>.Instance.HandleZoomFloorCanvases(true, true);
        }

        IsZooming = false;
    }

    /// <summary>
    /// Moves cameraRoot's Y to zoomY with the same timing and easing; only ZoomOut starts it, so
    /// ZoomIn leaves Y where it is.
    /// </summary>
    private IEnumerator CameraPosYRoutine()
    {
        float timer = 0f;
        float animTime = 1f;
        float startY = cameraRoot.position.y;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;
            float easeT = Ease.EaseInOutSine(0f, 1f, t);
            cameraRoot.SetY(Mathf.Lerp(startY, zoomY, easeT));
            yield return null;
        }

        cameraRoot.SetY(zoomY);
    }

    public void ZoomOut()
    {
        targetCameraSize = zoomOutSize;
        // Stops the size and position routines of a zoom still running, the only coroutines here.
        StopAllCoroutines();
        StartCoroutine(CameraSizeRoutine(true));
        StartCoroutine(CameraPosYRoutine());
        IsZooming = true;
        IsZoomedOut = true;
        floorMarket.MoveDown();

        MonoSingleton<FactoryManager>.Instance.HandleZoomFloorCanvases(false, true);
        zoomButton.SetImageZoomIn();

        // Set after StartCoroutine; the routine reads the targets on each later frame, so the fade
        // still heads to these values.
        targetFactoryVolume = 0f;
        targetOutsideVolume = 1f;

    }

    /// <summary>
    /// Starts only the size and volume fade, and leaves IsZoomedOut true until it ends.
    /// </summary>
    public void ZoomIn()
    {
        targetCameraSize = zoomInSize;
        StopAllCoroutines();
        StartCoroutine(CameraSizeRoutine(false));
        IsZooming = true;
        MonoSingleton<FactoryManager>.Instance.HandleZoomFloorCanvases(false, true);
        zoomButton.SetImageZoomOut();
        targetFactoryVolume = 1f;
        targetOutsideVolume = 0f;
    }

    public void ZoomButtonTap()
    {
        // Ignored during any zoom animation and while a factory unlock runs.
        if (!IsZooming && !MonoSingleton<GameManager>.Instance.IsFactoryUnlockInProgress)
        {
            if (IsZoomedOut)
            {
                ZoomIn();
                // Returning from the wide view also re-applies the factory's TargetFloor.
                MonoSingleton<FactoryManager>.Instance.SetFloor(MonoSingleton<FactoryManager>.Instance.TargetFloor, true);
            }
            else
            {
                ZoomOut();
            }
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // On resume both loops are stopped and restarted at the stored current volumes.
        if (pause == false)
        {
            factoryAmbiance.Deactivate();
            outsideAmbiance.Deactivate();
            factoryAmbiance = SoundManager.PlaySound(AudioTypes.Factory1).Loop(true);
            outsideAmbiance = SoundManager.PlaySound(AudioTypes.Outside).Loop(true);
            factoryAmbiance.volume = currentFactoryVolume;
            outsideAmbiance.volume = currentOutsideVolume;
            Debug.Log("Continuing after pause");
        }
    }
}
