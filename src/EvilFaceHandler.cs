/*
 * Animates a face made of an eye sprite and a mouth sprite, both hidden in Start. One endless
 * coroutine waits a random time, then picks a matching eye and mouth pair plus a random tilt,
 * scale and peak alpha, fades in, holds, and fades out. A second endless coroutine stretches the
 * mouth vertically every frame. RandomizeFace sets currentAlpha, and both fades use it as their
 * peak, so it must run before each fade-in.
 */
using System.Collections;
using GarnoNo;
using UnityEngine;

public class EvilFaceHandler : RGMonoBehaviour
{
    [SerializeField]
    private SpriteRenderer eye;

    [SerializeField]
    private SpriteRenderer mouth;

    [SerializeField]
    private EvilFaceSettings settings;

    private float currentAlpha;

    private void Start()
    {
        eye.color = eye.color.ChangeAlpha(0);
        mouth.color = mouth.color.ChangeAlpha(0);

        StartCoroutine(AnimationRoutine());
        StartCoroutine(MouthMovementRoutine());
    }

    private IEnumerator AnimationRoutine()
    {
        while (true)
        {
            // Float Random.Range includes both ends, so the wait lies in WaitTimeMin..WaitTimeMax
            // seconds.
            float waitTime = UnityEngine.Random.Range(settings.WaitTimeMin, settings.WaitTimeMax);
            yield return new WaitForSeconds(waitTime);

            RandomizeFace();
            // Yielding the nested routine runs it to completion before the next wait, so laughs
            // never overlap.
            yield return LaughRoutine();
        }
    }

    private void RandomizeFace()
    {
        // Integer Random.Range excludes the upper bound, giving 0..Eyes.Length-1; the same index
        // picks the mouth, so Mouths needs at least as many entries as Eyes.
        int faceIndex = UnityEngine.Random.Range(0, settings.Eyes.Length);

        eye.sprite = settings.Eyes[faceIndex];
        mouth.sprite = settings.Mouths[faceIndex];

        transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-settings.RotationRange, settings.RotationRange));
        transform.localScale = Vector3.one * UnityEngine.Random.Range(settings.GeneralScaleMin, settings.GeneralScaleMax);

        eye.transform.localScale = Vector3.one;
        mouth.transform.localScale = Vector3.one;

        currentAlpha = UnityEngine.Random.Range(settings.MinAlpha, settings.MaxAlpha);
    }

    private IEnumerator LaughRoutine()
    {
        yield return FadeInRoutine();

        yield return new WaitForSeconds(settings.WaitBetweenFades);
        yield return FadeOutRoutine();
    }

    private IEnumerator FadeInRoutine()
    {
        float timer = 0;
        float animTime = settings.FadeInTime;

        // The timer overshoots animTime on the last frame, so t can pass 1; Mathf.Lerp clamps, so
        // alpha stops at currentAlpha.
        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;
            float easeT = Ease.EaseInOutSine(0, 1, t);

            float alpha = Mathf.Lerp(0, currentAlpha, easeT);
            eye.color = eye.color.ChangeAlpha(alpha);
            mouth.color = mouth.color.ChangeAlpha(alpha);
            yield return null;
        }

        // Sets the eye to the peak even if the loop never ran, as with FadeInTime 0.
        eye.color = eye.color.ChangeAlpha(currentAlpha);
    }

    private IEnumerator EyesWidenRoutine()
    {
        float timer = 0;
        float animTime = settings.EyesWidenTime;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;
            float easeT = Ease.EaseInBack(0, 1, t);

            Vector3 ls = eye.transform.localScale;
            ls.y = Mathf.LerpUnclamped(1, settings.EyeScaleMax, easeT);
            eye.transform.localScale = ls;

            yield return null;
        }
    }

    private IEnumerator MouthMovementRoutine()
    {
        while(true)
        {
            float animTime = settings.MouthAnimationTime;
            int loopAmount = settings.MouthAnimationLoopAmount;
            // A full up-and-down takes 2 × pingPong seconds: MouthAnimationTime 1 and loop amount
            // 4 give 0.25 s up to MouthScaleMax and 0.25 s back. Settings are re-read every frame.
            float pingPong = animTime / loopAmount;

            // Phase follows Time.time, which Time.timeScale scales, not the TimeManager delta used
            // by the fades, so it is not reset between laughs.
            float t = Mathf.InverseLerp(0, pingPong, Mathf.PingPong(Time.time, pingPong));
            float easeT = Ease.EaseInOutSine(0, 1, t);

            Vector3 ls = mouth.transform.localScale;
            ls.y = Mathf.LerpUnclamped(1, settings.MouthScaleMax, easeT);
            mouth.transform.localScale = ls;

            yield return null;
        }
    }

    private IEnumerator EyesShrinkRoutine()
    {
        float timer = 0;
        float animTime = settings.EyesShrinkTime;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;
            float easeT = Ease.EaseInBack(0, 1, t);

            Vector3 ls = eye.transform.localScale;
            ls.y = Mathf.LerpUnclamped(settings.EyeScaleMax, 1, easeT);
            eye.transform.localScale = ls;

            yield return null;
        }
    }

    private IEnumerator FadeOutRoutine()
    {
        float timer = 0;
        float animTime = settings.FadeOutTime;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;
            float easeT = Ease.EaseInOutSine(0, 1, t);

            float alpha = Mathf.Lerp(currentAlpha, 0, easeT);
            eye.color = eye.color.ChangeAlpha(alpha);
            mouth.color = mouth.color.ChangeAlpha(alpha);
            yield return null;
        }

        eye.color = eye.color.ChangeAlpha(0);
    }
}
