using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Turns a press on its Button into repeated taps: OnHoldTap(true) on the press, then
/// OnHoldTap(false) after holdDelay and every repeatInterval while held. Nothing fires while the
/// Button is not interactable. Real time is used, so holds also work while the game is slowed.
/// </summary>
public class ButtonHoldController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public UnityAction<bool> OnHoldTap;

    [SerializeField] private float holdDelay = 0.4f;
    [SerializeField] private float repeatInterval = 0.1f;

    private Button button;
    private bool isHeld;
    private float timer;

    private bool CanTap
    {
        get
        {
            if (button == null)
            {
                button = GetComponent<Button>();
            }

            return button == null || button.interactable;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!CanTap)
        {
            return;
        }

        isHeld = true;
        timer = holdDelay;
        OnHoldTap?.Invoke(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isHeld = false;
    }

    private void OnDisable()
    {
        isHeld = false;
    }

    private void Update()
    {
        if (!isHeld)
        {
            return;
        }

        if (!CanTap)
        {
            isHeld = false;
            return;
        }

        timer -= Time.unscaledDeltaTime;
        if (timer <= 0)
        {
            timer += repeatInterval;
            OnHoldTap?.Invoke(false);
        }
    }
}
