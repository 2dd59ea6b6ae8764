/*
 * Shows an earned ruby amount counting up from zero, then lets the player collect it as real
 * currency. Init stores the amount and starts ShowRoutine, which keeps the collect button disabled
 * until the count ends. Collecting can hide the content and spawn falling UIRubyPiece objects,
 * then pays through GameManager, fires OnRewardPaid and closes. The double button only shows a
 * rewarded video, and UpdateRubyGained can change both the amount shown and the amount paid.
 */
using GarnoNo;
using GarnoNo.Haptic;
using GarnoNo.Popup;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupOfflineEarnings : PopupBase
{
    public UnityAction OnRewardPaid;

    [SerializeField] protected TextMeshProUGUI amountText;
    [SerializeField] protected Button collectButton;
    [SerializeField] protected Button collectDoubleButton;

    /// <summary>
    /// Read only in Init, so it must be set before Init to affect the double button.
    /// </summary>
    public bool collectDoubleEnabled;

    public float AnimTime = 1f;

    public bool WillSpawnRubies;
    public bool WillAbbrivate;

    public double rubyGained { get; protected set; }
    public Transform RubyPosition { get; set; }

    public bool IsOnStart;

    public virtual void Init(double rubyAmount)
    {
        rubyGained = rubyAmount;

        collectButton.interactable = false;

        if (collectDoubleButton != null)
            collectDoubleButton.interactable = collectDoubleEnabled;

        StartCoroutine(ShowRoutine());
    }

    /// <summary>
    /// Interpolates by elapsed game time; for example, with AnimTime 1 and timer 0.25 the text
    /// shows a quarter of rubyGained. The loop can end before t reaches 1, so the exact amount is
    /// written afterwards. The "#" format rounds the number and shows an empty string for 0.
    /// </summary>
    IEnumerator ShowRoutine()
    {
        var animTime = AnimTime;

        var startValue = 0d;
        var timer = 0f;

        while (timer <= animTime)
        {
            var t = timer / animTime;

            var result = Helper.Lerp(startValue, rubyGained, t);

            if (WillAbbrivate)
            {
                amountText.text = result.AbbrivateNum();
            }
            else
            {
                amountText.text = result.ToString("#");
            }

            timer += TimeManager.DeltaTime;

            yield return null;
        }

        if (WillAbbrivate)
        {
            amountText.text = rubyGained.AbbrivateNum();
        }
        else
        {
            amountText.text = rubyGained.ToString("#");
        }

        collectButton.interactable = true;
        ShowRoutineFinished();
    }

    public void UpdateRubyGained(double newRubyGained)
    {
        rubyGained = newRubyGained;

        if (WillAbbrivate)
        {
            amountText.text = rubyGained.AbbrivateNum();
        }
        else
        {
            amountText.text = rubyGained.ToString("#");
        }
    }

    public void OnCollectButtonTap()
    {
        RubyHapticManager.Haptic(HapticTypes.MediumImpact);

        if (WillSpawnRubies)
        {
            popupContent.SetActive(false);
            SpawnRubies();
        }

        // Pays the current rubyGained, including any UpdateRubyGained change; the close delay is 1
        // when rubies are spawned and 0 otherwise.
        RewardRubies(rubyGained);

        Close(WillSpawnRubies ? 1f : 0);
    }

    protected void RewardRubies(double rubies)
    {
        MonoSingleton<GameManager>.Instance.AddRealCurrency(rubies);

        MonoSingleton<GameManager>.Instance.GetRubyFlowHandler().SpawnRubyFlowTwoStep(rubies, 10, 50, RubyPosition, MonoSingleton<GameManager>.Instance.GetMainBuckTransform());

        OnRewardPaid?.Invoke();
    }

    public void OnCollectDoubleButtonTap()
    {
        MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
    }

    public void SpawnRubies()
    {
        // The int overload of Random.Range excludes its maximum, so 40 to 49 pieces are spawned,
        // each parented to the popup's parent.
        var amount = Random.Range(40, 50);

        for (int i = 0; i < amount; i++)
        {
            UIRubyPiece ruby = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<UIRubyPiece>();

            ruby.transform.SetParent(this.transform.parent);

            ruby.StartAnimation();
        }
    }

    protected virtual void ShowRoutineFinished()
    {
        //nothing to do at the moment
    }
}
