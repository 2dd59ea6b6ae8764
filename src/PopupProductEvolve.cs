/*
 * Plays a product evolution animation from the from sprite to the to sprite, then closes itself.
 * Init sizes the images, sets which star slots show, stores the level and starts AnimationRoutine.
 * That routine fades in the old image and swaps it with the new one in four ever-shorter pulses
 * while a glow grows. It then flashes, shows the new sprite and starts StarAnimationRoutine
 * alongside the glow shrinking. The star routine reveals the newly earned star and then runs
 * EndRoutine, which fades the CanvasGroup out and calls Close.
 */
using System.Collections;
using System.Collections.Generic;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.UI;

public class PopupProductEvolve : PopupBase
{
    public Sprite from;
    public Sprite to;
    
    [SerializeField] private Image glow1 = default;
    [SerializeField] private Image glow2 = default;
    [SerializeField] private Image fromImage = default;
    [SerializeField] private Image toImage = default;
    [SerializeField] private Image baseImage = default;
    [SerializeField] private Image[] stars = default;
    [SerializeField] private Image[] baseStars = default;
    [SerializeField] private ParticleSystem starParticle1 = default;
    [SerializeField] private ParticleSystem shineCloud = default;
    
    private int newLevel;
    
    public void Init(int newLevel, int totalLevels)
    {
        // EndRoutine leaves the CanvasGroup faded out, so alpha is restored before each run.
        GetComponent<CanvasGroup>().alpha = 1;
        
        // from and to must be assigned before Init, because SetSprite reads each sprite's rect.
        SetSprite(baseImage, from);
        SetSprite(fromImage, from);
        SetSprite(toImage, to);
        
        // Base star slots are shown up to totalLevels. Earned stars are the indices below newLevel
        // - 1, so newLevel 3 shows stars 0 and 1, and star 2 is revealed later by
        // StarAnimationRoutine.
        for (int i = 0; i < baseStars.Length; i++)
        {
            baseStars[i].gameObject.SetActive(i < totalLevels);
        }
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].gameObject.SetActive(i + 1 < newLevel);
        }

        this.newLevel = newLevel;
        StartCoroutine(AnimationRoutine());
    }

    private IEnumerator AnimationRoutine()
    {
        baseImage.gameObject.SetActive(true);
        fromImage.gameObject.SetActive(true);
        toImage.gameObject.SetActive(true);
        glow1.gameObject.SetActive(true);
        glow2.gameObject.SetActive(true);
        baseImage.transform.localScale = Vector3.one;
        fromImage.transform.localScale = Vector3.one;
        toImage.transform.localScale = Vector3.zero;
        glow1.transform.localScale = Vector3.zero;
        glow2.transform.localScale = Vector3.zero;
        
        float timer = 0;
        float animTime = 0.5f;
        
        // The old sprite fades in from transparent over 0.5 s, in front of baseImage, which shows
        // the same sprite. t can pass 1 on the last frame, so alpha is set to exactly 1 after the
        // loop.
        fromImage.color = fromImage.color.ChangeAlpha(0);
        
        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            var t = timer / animTime;
            var easeT = Ease.EaseInOutSine(0, 1, t);
            fromImage.color = fromImage.color.ChangeAlpha(easeT);
            yield return null;
        }
        
        fromImage.color = fromImage.color.ChangeAlpha(1);
        baseImage.gameObject.SetActive(false);
        
        timer = 0;
        var loopCount = 4;
        var totalTime = 0f;
        // totalTime sums the four swap durations up front so the glow can grow across all of them.
        // The half-periods 0.4, 0.325, 0.25 and 0.175 s, doubled, give 2.3 s.
        for (int i = 0; i < loopCount; i++)
        {
            var pingPongVal = Mathf.Lerp(0.4f, 0.1f, (float) i / loopCount);
            totalTime += pingPongVal * 2;
        }
        float pitch = 1;
        // Each pass is shorter than the last and plays the woosh at a rising pitch: 1, 1.25, 1.5,
        // then 1.75.
        for (int i = 0; i < loopCount; i++)
        {
            var pingPong = Mathf.Lerp(0.4f, 0.1f, (float) i / loopCount);
            animTime = pingPong * 2;
            SoundManager.PlaySound(AudioTypes.Woosh, pitch);
            pitch += 0.25f;
            var glowSize = Mathf.Lerp(0.2f, 1f, (float) i / loopCount);
            
            float innerTimer = 0;
            while (innerTimer < animTime)
            {
                timer += TimeManager.DeltaTime;
                innerTimer += TimeManager.DeltaTime;
                var t = innerTimer / animTime;
                // Mathf.PingPong climbs from 0 to pingPong and back. Within one pass the old image
                // shrinks while the new one grows, and then both return.
                var imageT = Mathf.InverseLerp(0, pingPong, Mathf.PingPong(innerTimer, pingPong));
                var imageEaseT = Ease.EaseInOutSine(0, 1, imageT);
                fromImage.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, imageEaseT);
                toImage.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, imageEaseT);
                
                // This uses the outer timer, so glow scale and alpha rise once over the whole 2.3
                // s rather than restarting each pass.
                var flashT = Mathf.InverseLerp(0, 1, timer / totalTime);
                var flashEaseT = Ease.EaseOutSine(0, 1, flashT);
                glow1.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, flashEaseT);
                glow2.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, flashEaseT);
                glow1.color = glow1.color.ChangeAlpha(flashT);
                glow2.color = glow2.color.ChangeAlpha(flashT);
                glow1.transform.rotation *= Quaternion.Euler(0, 0, 90 * TimeManager.DeltaTime);
                glow2.transform.rotation *= Quaternion.Euler(0, 0, -90 * TimeManager.DeltaTime);
                yield return null;
            }
            
            
        }
        
        // The glow doubles in size over a 0.1 s flash while it keeps spinning.
        SoundManager.PlaySound(AudioTypes.Evolve, 1.5f);
        timer = 0;
        animTime = 0.1f;
        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            var t = timer / animTime;

            var angle = 90;
            glow1.transform.rotation *= Quaternion.Euler(0, 0, angle * TimeManager.DeltaTime);
            glow2.transform.rotation *= Quaternion.Euler(0, 0, -angle * TimeManager.DeltaTime);
            glow1.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 2, t);
            glow2.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 2, t);
            yield return null;
        }
        
        // From here baseImage shows the new sprite alone, and the star routine runs in parallel
        // with the 0.4 s glow shrink.
        baseImage.gameObject.SetActive(true);
        SetSprite(baseImage, to);
        fromImage.gameObject.SetActive(false);
        toImage.gameObject.SetActive(false);

        StartCoroutine(StarAnimationRoutine());
        
        timer = 0;
        animTime = 0.4f;
        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            var t = timer / animTime;

            var angle = 90;
            glow1.transform.rotation *= Quaternion.Euler(0, 0, angle * TimeManager.DeltaTime);
            glow2.transform.rotation *= Quaternion.Euler(0, 0, -angle * TimeManager.DeltaTime);
            glow1.transform.localScale = Vector3.Lerp(Vector3.one * 2, Vector3.zero, t);
            glow2.transform.localScale = Vector3.Lerp(Vector3.one * 2, Vector3.zero, t);
            yield return null;
        }
        
        glow1.gameObject.SetActive(false);
        glow2.gameObject.SetActive(false);
    }

    private IEnumerator StarAnimationRoutine()
    {
        float timer = 0;
        float animTime = 0.375f;
        
        // stars is indexed by level, so newLevel must be between 1 and stars.Length.
        var animStar = stars[newLevel - 1];
        animStar.gameObject.SetActive(true);
        animStar.color = animStar.color.ChangeAlpha(0);
        animStar.transform.localScale = Vector3.one * 3;

        starParticle1.transform.position = animStar.transform.position;
        starParticle1.Play();
        yield return new WaitForSeconds(0.5f);
        shineCloud.Play();
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlaySound(AudioTypes.Chime, 2);
        // The star fades in while shrinking from scale 3 to 1. EaseInOutBack combined with
        // LerpUnclamped lets the scale briefly overshoot past both ends.
        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            var t = timer / animTime;

            var easeT = Ease.EaseInOutBack(0, 1, t);
            animStar.color = animStar.color.ChangeAlpha(t);
            animStar.transform.localScale = Vector3.LerpUnclamped(Vector3.one * 3, Vector3.one, easeT);
            yield return null;
        }
        
        animStar.color = animStar.color.ChangeAlpha(1);
        animStar.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(0.5f);
        // The popup closes from here, after the star settles, not from AnimationRoutine.
        yield return EndRoutine();
    }

    private IEnumerator EndRoutine()
    {
        float timer = 0;
        float animTime = 0.5f;
        
        var cg = GetComponent<CanvasGroup>();
        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            var t = timer / animTime;
            cg.alpha = 1 - t;
            yield return null;
        }
        
        Close();
    }

    /// <summary>
    /// Sizes the image's RectTransform to the sprite's rect in pixels, so each sprite shows at its
    /// own size. sprite must not be null.
    /// </summary>
    private void SetSprite(Image image, Sprite sprite)
    {
        image.sprite = sprite;
        var rt = image.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
    }
}
