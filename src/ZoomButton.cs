/*
 * Shows a camera zoom toggle only when the factory has more than one floor, forwards taps to
 * CameraZoomHandler with a click sound, and lets other code swap its icon.
 */
using GarnoNo;
using UnityEngine;

public class ZoomButton : RGMonoBehaviour
{
    [SerializeField]
    private CameraZoomHandler zoomHandler;

    [SerializeField]
    private Sprite zoomInImage;

    [SerializeField]
    private Sprite zoomOutImage;

    private void Start()
    {
        bool showZoomButton = MonoSingleton <FactoryManager>.Instance.NumberOfFloors > 1;
        gameObject.SetActive(showZoomButton);
    }

    public void OnZoomButtonTap()
    {
        zoomHandler.ZoomButtonTap();
        SoundManager.PlaySound(AudioTypes.ButtonClick, 3f);
    }

    public void SetImageZoomIn()
    {
        image.sprite = zoomInImage;
    }

    public void SetImageZoomOut()
    {
        image.sprite = zoomOutImage;
    }
}
