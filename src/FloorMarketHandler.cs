using System.Collections;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Slides the bottom market panel between its up and down positions. Every MoveUp raises
/// OnFloorChange so the markets re-bind to FactoryManager's TargetFloor; it is raised before
/// IsPanelUp turns true, so a panel coming up from down re-binds without animation.
/// </summary>
public class FloorMarketHandler : RGMonoBehaviour
{
    public UnityAction OnFloorChange;

    [SerializeField] private float upY = 0;
    [SerializeField] private float downY = -700;
    [SerializeField] private float moveTime = 0.3f;

    private Coroutine moveRoutine;

    public bool IsPanelUp { get; private set; } = true;

    public void MoveUp()
    {
        OnFloorChange?.Invoke();
        IsPanelUp = true;
        MoveTo(upY);
    }

    public void MoveDown()
    {
        IsPanelUp = false;
        MoveTo(downY);
    }

    private void MoveTo(float y)
    {
        if (moveRoutine != null)
        {
            StopCoroutine(moveRoutine);
            moveRoutine = null;
        }

        if (gameObject.activeInHierarchy)
        {
            moveRoutine = StartCoroutine(MoveRoutine(y));
        }
        else
        {
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, y);
        }
    }

    /// <summary>
    /// Runs on unscaled time so the panel still moves during slow motion.
    /// </summary>
    private IEnumerator MoveRoutine(float y)
    {
        float startY = rectTransform.anchoredPosition.y;
        float timer = 0;
        while (timer < moveTime)
        {
            timer += Time.unscaledDeltaTime;
            float t = Ease.EaseOutSine(0, 1, timer / moveTime);
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, Mathf.Lerp(startY, y, t));
            yield return null;
        }

        rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, y);
        moveRoutine = null;
    }
}
