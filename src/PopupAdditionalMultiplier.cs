/*
 * Offers a follow-up reward worth 1.5 times the amount passed to Init, paid either after an
 * interstitial or after a completed rewarded video. The video path registers close and reward
 * listeners. On close it either pays at once or, if no reward has arrived yet, shows a loading
 * popup for two seconds and checks again. Both paths pay the same amount.
 */
using TMPro;
using UnityEngine;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine.UI;

public class PopupAdditionalMultiplier : PopupBase
{
    [SerializeField] private Image rubyPosition;
    [SerializeField] private TextMeshProUGUI currencyText;
    [SerializeField] private Button multipliedCollectButton;

    private Transform currencyBoxBuckPos;

    private RubyFlowHandler rubyFlow;
    /// <summary>
    /// Already multiplied: Init with 200 stores and shows 300.
    /// </summary>
    private double currencyAmount;

    private bool isRewardedVideoCompleted;
    private bool isRewardedVideoClosed;
    private bool isRewardedAdLoaded;
    /// <summary>
    /// Set while the two-second wait after a closed video runs; taps and Close are ignored until
    /// OperateCloseEvent clears it.
    /// </summary>
    private bool isWaiting;
    private bool hasEventsAdded;

    private bool hasRewardedVideo => MonoSingleton<AdsManager>.Instance.HasRewardedVideo();

    public void Init(double amount)
    {
        isRewardedAdLoaded = hasRewardedVideo;
        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoAvailabilityChangedEvent;

        currencyAmount = amount * 1.5;
        currencyText.text = currencyAmount.AbbrivateNum();
    }

    public override void Close(float delay = 0)
    {
        // Blocks closing while the delayed reward check is still pending.
        if (isWaiting)
            return;

        MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoAvailabilityChangedEvent;

        base.Close(delay);
    }

    private void Start()
    {
        rubyFlow = MonoSingleton<GameManager>.Instance.GetRubyFlowHandler();
        currencyBoxBuckPos = MonoSingleton<GameManager>.Instance.GetMainBuckTransform();
    }

    public void OnCollectButtonTap()
    {
        if (isWaiting)
            return;

        MonoSingleton<AdsManager>.Instance.ShowInterstitial();
        CompleteCollect(currencyAmount);
    }

    public void OnMultipliedCollectButtonTap()
    {
        if (isWaiting || !MonoSingleton<AdsManager>.Instance.HasRewardedVideo())
            return;

        // Listeners are added only here and removed in UnregisterListeners; hasEventsAdded keeps a
        // second tap from subscribing twice.
        RegisterListeners();
        MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
    }

    public void CompleteCollect(double amount)
    {
        MonoSingleton<GameManager>.Instance.AddRealCurrency(amount);

        rubyFlow.SpawnRubyFlowDistorted(amount, 100, 30, rubyPosition.transform, currencyBoxBuckPos);
        Close();
    }

    private void RegisterListeners()
    {
        if (hasEventsAdded)
            return;

        hasEventsAdded = true;

        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
    }

    private void UnregisterListeners()
    {
        if (!hasEventsAdded)
            return;

        hasEventsAdded = false;

        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosed;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedReward;
    }

    private void OnRewardedVideoAvailabilityChangedEvent(string adUnit)
    {
    }

    private void OnRewardedVideoReceivedReward(string adUnit, string key, float value)
    {
        isRewardedVideoCompleted = true;
    }

    private void OnRewardedVideoClosed(string adUnit)
    {
        if (isRewardedVideoCompleted)
        {
            OperateCloseEvent();
            return;
        }

        // No reward yet: the listeners stay registered during the two seconds, so a reward event
        // arriving in that window still leads to payment.
        isWaiting = true;
        MonoSingleton<GameManager>.Instance.ShowLoadingPopup();

        Invoke("OperateCloseEvent", 2f);
    }

    private void OperateCloseEvent()
    {
        MonoSingleton<GameManager>.Instance.HideLoadingPopup();

        isWaiting = false;
        UnregisterListeners();

        if (isRewardedVideoCompleted)
            CompleteCollect(currencyAmount);
        else
        {
            // After an unrewarded video, the button reflects whether another video is ready now.
            multipliedCollectButton.interactable = hasRewardedVideo;
            isRewardedVideoClosed = true;
        }
    }

    private void OnDisable()
    {
        // Drops the ad listeners if the popup is disabled mid-flow, so later ad events do not
        // reach it.
        UnregisterListeners();
    }
}
