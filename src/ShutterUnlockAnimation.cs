/*
 * Plays a two-second unlock reveal. A coroutine advances a timer and turns it into five eased 0–1
 * progress values. While IsAnimating is set, Update applies them to the canvas fade and button
 * scale, the two chain rotations, the shutter height and the wall widths. At the end, the canvas
 * and this object are deactivated.
 */
using GarnoNo;

using UnityEngine;

public class ShutterUnlockAnimation : RGMonoBehaviour
{
#region Scene params

    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private SpriteRenderer shutter;
    [SerializeField] private SpriteRenderer leftWall;
    [SerializeField] private SpriteRenderer rightWall;
    [SerializeField] private Transform chain1Root;
    [SerializeField] private Transform chain2Root;
    [SerializeField] private Transform unlockButton;

    #endregion

    #region Dirty animation vars

    public bool IsAnimating;

    /// <summary>
    /// Eased progress for each element, written by ShutterAnimRoutine every frame and read by the
    /// Handle methods.
    /// </summary>
    [Range(0f, 1f)] public float WallsAnimT = 0;
    [Range(0f, 1f)] public float Chain1AnimT = 0;
    [Range(0f, 1f)] public float Chain2AnimT = 0;
    [Range(0f, 1f)] public float ShutterAnimT = 0;
    [Range(0f, 1f)] public float CanvasAnimT = 0;

#endregion

#region Consts

    /// <summary>
    /// Shutter height and wall width at progress 0; each shrinks to 0 at progress 1.
    /// </summary>
    private const float initialShutterHeight = 9.65f;

    private float initialWallWidth = 2.334413f;
    private float chain1MaxRot = -60f;
    private float chain2MaxRot = 55f;
    #endregion

    
    private void Awake()
    {
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            StartAnimation();
        }

        // Coroutines resumed by yield return null run after Update, so these calls apply the
        // values written on the previous frame.
        if (IsAnimating)
        {
            HandleWallsAnim();
            HandleShutterAnim();
            HandleCanvasAnim();
            HandleChainsAnim();
        }
    }

    public void StartAnimation()
    {
        StartCoroutine(ShutterAnimRoutine());
    }

    System.Collections.IEnumerator ShutterAnimRoutine()
    {
        var timer = 0f;
        // The stages overlap on one 2 s timeline: canvas 0–0.25 s, chain 1 0–0.5 s, chain 2
        // 0.15–0.65 s, shutter 0.5–1.5 s, walls 1.25–1.75 s. Nothing changes after 1.75 s.
        var animTime = 2f;

        IsAnimating = true;

        SoundManager.PlaySound(AudioTypes.ShutterOpen, 1f);

        do
        {
            timer += TimeManager.DeltaTime;

            // Clamping puts the last pass exactly at animTime, so every stage is at 1 before the
            // loop exits.
            if (timer > animTime)
            {
                timer = animTime;
            }

            var canvasT = Mathf.Clamp01(Mathf.InverseLerp(0f, 0.25f, timer));
            var chain1T = Mathf.Clamp01(Mathf.InverseLerp(0f, 0.5f, timer));
            // At timer 0.4 s, chain 2 gets (0.4 − 0.15) / 0.5 = 0.5, while the shutter is still at
            // 0.
            var chain2T = Mathf.Clamp01(Mathf.InverseLerp(0.15f, 0.65f, timer));
            var wallsT = Mathf.Clamp01(Mathf.InverseLerp(1.25f, 1.75f, timer));
            var shutterT = Mathf.Clamp01(Mathf.InverseLerp(0.5f, 1.5f, timer));

            CanvasAnimT = Ease.Linear(0f, 1f, canvasT);
            Chain1AnimT = Ease.EaseInSine(0f, 1f, chain1T);
            Chain2AnimT = Ease.EaseInSine(0f, 1f, chain2T);
            WallsAnimT = Ease.EaseInQuart(0f, 1f, wallsT);
            ShutterAnimT = Ease.EaseInSine(0f, 1f, shutterT);

            yield return null;
        } while (timer < animTime);

        // The loop's final yield lets Update apply the finished values before everything is
        // deactivated.
        FinalizeAnimation();

        IsAnimating = false;
    }

    public void FinalizeAnimation()
    {
        canvas.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    private void HandleWallsAnim()
    {
        var size = leftWall.size;
        size.x = Mathf.Lerp(initialWallWidth, 0f, WallsAnimT);

        leftWall.size = rightWall.size = size;
    }

    private void HandleChainsAnim()
    {
        // At progress 1, chain 1 sits at −60° and chain 2 at 55° about z.
        var chain1 = Mathf.LerpUnclamped(0f, chain1MaxRot, Chain1AnimT);
        var chain2 = Mathf.LerpUnclamped(0f, chain2MaxRot, Chain2AnimT);
        chain1Root.localRotation = Quaternion.Euler(0, 0, chain1);
        chain2Root.localRotation = Quaternion.Euler(0, 0, chain2);
    }

    private void HandleShutterAnim()
    {
        var size = shutter.size;
        size.y = Mathf.LerpUnclamped(initialShutterHeight, 0f, ShutterAnimT);
        shutter.size = size;
    }

    private void HandleCanvasAnim()
    {
        canvas.alpha = Mathf.Lerp(1, 0, CanvasAnimT);
        // LerpUnclamped keeps any eased value outside 0–1, so the scale can leave the 1–1.5 range.
        // At progress 1, the button is 1.5 times its size and alpha has reached 0.
        var easedT = Ease.EaseInBack(0, 1f, CanvasAnimT);
        var scale = Mathf.LerpUnclamped(1, 1.5f, easedT);
        unlockButton.localScale = Vector3.one * scale;
    }
}
