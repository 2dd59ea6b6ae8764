/*
 * Slides this panel between two anchored Y heights while an arrow image bobs for as long as the
 * panel is enabled. Appear enables the object and slides the panel in. Disappear slides it out and
 * then disables the object. Each stops the other's routine, so the later call wins.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using GarnoNo;

using TMPro;




public class NotificationPanelHandler : RGMonoBehaviour
{
    [SerializeField] private RectTransform arrowImage;
    [SerializeField] private GameObject swipeTutorial;

    [SerializeField] private float appearTime = 1;
    [SerializeField] private float animationLoopTime = 1;
    [SerializeField] private float disappearTime = 1;
    [SerializeField] private float appearPositionY = 310;
    [SerializeField] private float disappearPositionY = 550;
    [SerializeField] private float arrowMinY = 50;
    [SerializeField] private float arrowMaxY = 70;

    /// <summary>
    /// Disabling a GameObject stops its coroutines, so each enable restarts the arrow loop with its
    /// timer back at zero.
    /// </summary>
    private void OnEnable()
    {
        StopCoroutine("StayRoutine");
        StartCoroutine(StayRoutine());
    }

    public void Appear()
    {
        // A coroutine cannot start on an inactive object, so the object is activated first;
        // activating it also runs OnEnable.
        gameObject.SetActive(true);
        StopCoroutine("DisappearRoutine");
        StartCoroutine("AppearRoutine");
    }

    public void Disappear()
    {
        StopCoroutine("AppearRoutine");
        // If the panel is already inactive, nothing is animated and it simply stays hidden.
        if (gameObject.activeInHierarchy)
            StartCoroutine("DisappearRoutine");
    }

    private IEnumerator AppearRoutine()
    {
        float timer = 0;
        var lPos = rectTransform.anchoredPosition;

        while (timer < appearTime)
        {
            timer += TimeManager.DeltaTime;

            var animT = timer / appearTime;
            var easeT = Ease.EaseOutBack(0, 1, animT);

            // Back easing overshoots past 1, so the lerp is unclamped and the panel briefly passes
            // the appear height before settling.
            lPos.y = Mathf.LerpUnclamped(disappearPositionY, appearPositionY, easeT);
            rectTransform.anchoredPosition = lPos;

            yield return null;
        }

        // The last frame usually pushes timer past appearTime, so the exact end height is set
        // here. The swipe tutorial appears only after that.
        lPos.y = appearPositionY;
        rectTransform.anchoredPosition = lPos;
        swipeTutorial.SetActive(true);
    }

    private IEnumerator StayRoutine()
    {
        float timer = 0;
        var lPos = arrowImage.anchoredPosition;

        while (true)
        {
            timer += TimeManager.DeltaTime;

            // PingPong folds time into 0..animationLoopTime and back: with a loop of 1, a timer of
            // 1.3 gives 0.7, so the arrow is heading back toward arrowMinY.
            var pingPongTime = Mathf.PingPong(timer, animationLoopTime);

            var animT = pingPongTime / animationLoopTime;
            var easeT = Ease.EaseInOutSine(0, 1, animT);

            lPos.y = Mathf.LerpUnclamped(arrowMinY, arrowMaxY, easeT);
            arrowImage.anchoredPosition = lPos;

            yield return null;
        }
    }

    private IEnumerator DisappearRoutine()
    {
        float timer = 0;
        var lPos = rectTransform.anchoredPosition;

        while (timer < disappearTime)
        {
            timer += TimeManager.DeltaTime;

            var animT = timer / disappearTime;
            var easeT = Ease.EaseInBack(0, 1, animT);

            lPos.y = Mathf.LerpUnclamped(appearPositionY, disappearPositionY, easeT);
            rectTransform.anchoredPosition = lPos;

            yield return null;
        }

        lPos.y = disappearPositionY;
        rectTransform.anchoredPosition = lPos;
        swipeTutorial.SetActive(false);
        // Deactivating the object last also stops the arrow loop.
        gameObject.SetActive(false);
    }
}
