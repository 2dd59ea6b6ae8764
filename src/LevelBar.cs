/*
 * Drives the experience bar for the current level. Init makes the level's required experience the
 * target and restores saved progress. IncreaseValue turns total experience into progress within
 * the level, and CalculateSizeOfMask tweens the fill image toward progress divided by target. When
 * a fill tween ends with progress at the target, the bar is flagged full. LevelUp then banks the
 * target into LevelManager.TotalLevelExp and, if OnLevelUp has listeners, animates the bar back to
 * empty. Every CurrentPoint write is mirrored into LevelManager.CurrExp.
 */
using System;
using System.Collections;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelBar : RGMonoBehaviour
{
    public UnityAction OnLevelUp;
    [SerializeField] private Image levelBarFill;

    private double currentDestinationPoint;

    private double currentPoint;

    public double CurrentPoint
    {
        get => currentPoint;
        set
        {
            currentPoint = value;
            MonoSingleton<LevelManager>.Instance.CurrExp = currentPoint;
        }
    }

    /// <summary>
    /// While this is true, CalculateSizeOfMask skips its tween so the emptying animation is not cut
    /// off.
    /// </summary>
    private bool IsEmptyingBar;

    public UnityAction<bool> OnLevelBarFull;

    private bool isLevelBarFull;

    public bool IsLevelBarFull
    {
        get => isLevelBarFull;
        set
        {
            isLevelBarFull = value;
            OnLevelBarFull?.Invoke(isLevelBarFull);
        }
    }

#region Unity Methods

    private void Start()
    {
        Init(true);
    }
#endregion

    public void Init(bool isInitial = false)
    {
        currentDestinationPoint =
            MonoSingleton<LevelManager>.Instance.GetRequiredLevelExp(
                MonoSingleton<LevelManager>.Instance.CurrentLevel);

        // The first call restores the saved CurrExp. Later calls, such as after a level up, start
        // from 0.
        CurrentPoint = isInitial ? MonoSingleton<LevelManager>.Instance.CurrExp : 0;

        if (isInitial)
        {
            CalculateSizeOfMask();
        }
    }

    public void IncreaseValue(double userExp)
    {
        // Example: userExp 530 with TotalLevelExp 300 gives 230, which becomes 200 if the level
        // needs 200.
        CurrentPoint = userExp - MonoSingleton<LevelManager>.Instance.TotalLevelExp;
        if (CurrentPoint >= currentDestinationPoint)
        {
            CurrentPoint = currentDestinationPoint;
        }

        CalculateSizeOfMask();
    }

    public void LevelUp()
    {
        IsLevelBarFull = false;
        // Later IncreaseValue calls measure progress from this new total.
        MonoSingleton<LevelManager>.Instance.TotalLevelExp += currentDestinationPoint;

        if (OnLevelUp != null)
        {
            StartCoroutine(EmptyBar());
            OnLevelUp();
        }
    }

    private IEnumerator EmptyBar()
    {
        float _waitTime = 0.75f;
        const float _delay = 0.30f;
        IsEmptyingBar = true;

        if (MonoSingleton<ABManager>.Instance.FirebaseConfigDetails.IsGather)
        {
            yield return new WaitForSeconds(_delay);
        }

        HandleLevelBarFill(levelBarFill.fillAmount, 0, _waitTime);

        yield return new WaitForSeconds(_waitTime);

        IsEmptyingBar = false;
        CalculateSizeOfMask();
    }

    public void CalculateSizeOfMask()
    {
        // Skips the ratio below when the level requirement is zero or negative, so it never
        // divides by zero.
        if (currentDestinationPoint <= 0)
        {
            return;
        }

        // Mathf.Lerp clamps the ratio to 0..1; for example, 150 of 200 gives 0.75.
        var _fillAmount =
            Mathf.Lerp(0,
                1,
                (float) (CurrentPoint * 1d / currentDestinationPoint));

        if (!IsEmptyingBar)
        {
            HandleLevelBarFill(levelBarFill.fillAmount, _fillAmount);
        }
    }
    private void HandleLevelBarFill(float initialValue, float targetValue, float time = 0.2f)
    {
        if (gameObject == null)
        {
            return;
        }

        // Stopping the previous tween by name leaves only one animation writing fillAmount.
        iTween.StopByName(gameObject, "HandleLevelBarFill");
        iTween.ValueTo(gameObject, iTween.Hash(
                "name", "HandleLevelBarFill",
                "from", initialValue,
                "to", targetValue,
                "onupdate", "OnLevelBarUpdate",
                "oncomplete", "OnLevelBarComplete",
                "oncompleteparams", targetValue,
                "time", time,
                "easetype", iTween.EaseType.easeOutSine
            )
        );
    }

    //----------Tween Completes-------------

    private void OnLevelBarUpdate(float targetValue)
    {
        levelBarFill.fillAmount = targetValue;
    }

    private void OnLevelBarComplete(float target)
    {
        // This is a float tolerance test, so only a bar clamped to the target counts as full. When
        // IsGather is on, the level-up starts automatically.
        if (Math.Abs(CurrentPoint - currentDestinationPoint) < 0.001f)
        {
            IsLevelBarFull = true;

            if (MonoSingleton<ABManager>.Instance.FirebaseConfigDetails.IsGather)
            {
                LevelUp();
            }
        }
    }
}
