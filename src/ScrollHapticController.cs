/*
 * Plays a selection haptic while a ScrollRect scrolls, at most once per sensitivity units of
 * content movement.
 */
using GarnoNo;
using GarnoNo.Haptic;

using UnityEngine;
using UnityEngine.UI;

public class ScrollHapticController : RGMonoBehaviour
{
    #region Fields

    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private float sensitivity = 10f;

    private Vector2 lastHapticTriggeredPos;

    #endregion

    private void Start()
    {
        scrollRect.onValueChanged.AddListener(OnScrollValueChanged);

        lastHapticTriggeredPos = Vector2.zero;
    }

    private void OnScrollValueChanged(Vector2 value)
    {
        // Distance is measured from where the last haptic fired, not from the previous frame. With
        // sensitivity 10, a slow drag still triggers once the content has moved more than 10 units
        // in total.
        if (Vector2.Distance(scrollRect.content.anchoredPosition, lastHapticTriggeredPos) > sensitivity)
        {
            RubyHapticManager.Haptic(HapticTypes.Selection, false);
            lastHapticTriggeredPos = scrollRect.content.anchoredPosition;
        }
    }
}
