/*
 * Shows the collect popup for the currency pooled in IDUserDataManager, with a counter that
 * animates toward the pool value whenever it changes. A plain collect may first show an
 * interstitial and then pays the current pool. The one randomly chosen 2x, 3x or 4x button plays a
 * rewarded video and pays the pool value captured at tap time times that factor. Each payout
 * removes its base from the pool, closes the popup and, during the tutorial, reports the first
 * collect. A multiplied payout may also open a PopupAdditionalMultiplier.
 */
using TMPro;
using UnityEngine;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupCollect : PopupBase
{
    [SerializeField] private PopupAdditionalMultiplier popupTemplate;
    [SerializeField] private Image rubyPosition;
    [SerializeField] private TextMeshProUGUI currentCurrencyText;
    [SerializeField] private Button collectButton;
    [SerializeField] private Button collectDoubleButton;
    [SerializeField] private Button tripleCollectButton;
    [SerializeField] private Button quadrupleCollectButton;

    private Transform currencyBoxBuckPos;
    private RubyFlowHandler rubyFlow;
    /// <summary>
    /// Value currently shown by the counter; tweens start from it, and it stays 0 until the first
    /// update arrives.
    /// </summary>
    private double collectCurrencyLocalValue;
    /// <summary>
    /// Pool value captured when the multiplied button is tapped; it is the base for the multiplied
    /// payout, the pool deduction and the extra popup.
    /// </summary>
    private double collectDoubleCurrencyLocalValue;

    private bool isRewardedVideoCompleted;
    private bool isRewardedVideoClosed;
    private bool isRewardedAdLoaded;
    private bool isWaiting;
    private bool hasEventsAdded;

    private int multipliedCollectButtonMultiplier = 2;
    private Button multipliedCollectButton;

    private bool hasRewardedVideo => MonoSingleton<AdsManager>.Instance.HasRewardedVideo();

    private void Start()
    {
        rubyFlow = MonoSingleton<GameManager>.Instance.GetRubyFlowHandler();
        currencyBoxBuckPos = MonoSingleton<GameManager>.Instance.GetMainBuckTransform();
    }

    public void Init()
    {
        isRewardedAdLoaded = hasRewardedVideo;
        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoAvailabilityChangedEvent;

        collectDoubleButton.gameObject.SetActive(false);
        tripleCollectButton.gameObject.SetActive(false);
        quadrupleCollectButton.gameObject.SetActive(false);

        float randomValue = Random.value;
        
        // Random.value below 0.1 picks 4x, below 0.4 picks 3x, otherwise 2x; e.g. 0.05 shows the
        // quadruple button.
        if (randomValue < 0.1f)
        {
            quadrupleCollectButton.gameObject.SetActive(true);
            multipliedCollectButtonMultiplier = 4;
            multipliedCollectButton = quadrupleCollectButton;
        }
        else if (randomValue < 0.4f)
        {
            tripleCollectButton.gameObject.SetActive(true);
            multipliedCollectButtonMultiplier = 3;
            multipliedCollectButton = tripleCollectButton;
        }
        else 
        {
            collectDoubleButton.gameObject.SetActive(true);
            multipliedCollectButtonMultiplier = 2;
            multipliedCollectButton = collectDoubleButton;
        }

        // During the tutorial the multiplied button stays disabled whatever the video state.
        if(TutorialManager.TutorialOnProgress)
            multipliedCollectButton.interactable = false;
        else
            multipliedCollectButton.interactable = isRewardedAdLoaded;

        IDUserDataManager.Instance.OnCollectCurrencyUpdate += CollectCurrencyUpdate;
        // Called once directly so the counter starts animating toward the current pool without
        // waiting for a change.
        CollectCurrencyUpdate(IDUserDataManager.Instance.CollectCurrency);

        SoundManager.PlaySound(AudioTypes.Popup, 2f);
    }

    private void CollectCurrencyUpdate(double value)
    {
        // Stopping the named tween first keeps only one counter animation running, and the new one
        // starts from the last shown value instead of jumping.
        iTween.StopByName(gameObject, "CollectCurrencyUpdate");
        iTween.ValueTo(gameObject, iTween.Hash("name", "CollectCurrencyUpdate",
                                               "from", collectCurrencyLocalValue,
                                               "to", value,
                                               "onupdatetarget", gameObject,
                                               "onupdate", "OnCollectCurrencyUpdate",
                                               "time", 1f,
                                               "easetype", iTween.EaseType.easeOutSine
                                               ));
    }

    public void OnCollectButtonTap()
    {
        if (isWaiting)
            return;

        try { 

        // No interstitial before level 2: with CurrentLevel at 1 the condition fails even when an
        // ad is ready.
        bool isInterstitialAvailable = MonoSingleton<AdsManager>.Instance.CanShowInterstitial() && !(MonoSingleton<LevelManager>.Instance.CurrentLevel < 2);

        if(isInterstitialAvailable)
            MonoSingleton<AdsManager>.Instance.ShowInterstitial();

        }
        catch (System.Exception e) {
            // Any ad failure is only reported to GameAnalytics as a debug event; the collect still
            // goes ahead below.
            GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Debug, $"Collect button tap ad fail: {e.Message}");
        }

        // Pays the live pool value, which may be ahead of the animated number on screen.
        CompleteCollect(IDUserDataManager.Instance.CollectCurrency);
    }

    public void OnMultipliedCollectButtonTap()
    {
        if (isWaiting || !MonoSingleton<AdsManager>.Instance.HasRewardedVideo())
            return;

        collectDoubleCurrencyLocalValue = IDUserDataManager.Instance.CollectCurrency;
        RegisterListeners();
        MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
    }

    public void CompleteCollect(double amount, bool isDoubleCollect = false)
    {
        MonoSingleton<GameManager>.Instance.AddRealCurrency(amount);

        rubyFlow.SpawnRubyFlowDistorted(amount, 100, 30, rubyPosition.transform, currencyBoxBuckPos);

        if (isDoubleCollect)
        {
            // A roll below 50 of 100 opens the extra popup with the captured base, so a base of
            // 200 offers 300 there.
            int rnd = Random.Range(0, 100);
            if (rnd < 50) {
                ShowAdditionalPopup(collectDoubleCurrencyLocalValue);
            }
        }
        Close();

        if (!IDUserDataManager.Instance)
            return;

        // The collected amount leaves the pool, clamped at zero. A multiplied collect takes only the
        // base captured before the video, so money that lands while it plays stays in the pool.
        double taken = isDoubleCollect ? collectDoubleCurrencyLocalValue : amount;
        if (taken >= IDUserDataManager.Instance.CollectCurrency)
            IDUserDataManager.Instance.CollectCurrency = 0;
        else
            IDUserDataManager.Instance.CollectCurrency -= taken;
    }

    private void OnCollectCurrencyUpdate(double value)
    {
        currentCurrencyText.text = value.AbbrivateNum();
        // Storing the shown value lets the next tween continue from it; e.g. a tween stopped at
        // 150 on its way to 200 restarts from 150.
        collectCurrencyLocalValue = value;
    }

    public override void Close(float delay = 0)
    {
        MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoAvailabilityChangedEvent;
        // Unsubscribing here stops pool changes from restarting the counter after the popup
        // closes.
        IDUserDataManager.Instance.OnCollectCurrencyUpdate -= CollectCurrencyUpdate;
        base.Close(delay);
        SoundManager.PlaySound(AudioTypes.PopupCollect);

        // The tutorial hook runs on every close while the tutorial is in progress, whichever
        // button closed the popup.
        if(TutorialManager.TutorialOnProgress)
            TutorialManager.OnFirstCollectCompleted();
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
        multipliedCollectButton.interactable = !TutorialManager.TutorialOnProgress;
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

        isWaiting = true;
        MonoSingleton<GameManager>.Instance.ShowLoadingPopup();

        // During these two seconds the listeners remain, so a late reward event still leads to the
        // multiplied payout.
        Invoke("OperateCloseEvent", 2f);
    }

    private void OperateCloseEvent()
    {
        MonoSingleton<GameManager>.Instance.HideLoadingPopup();

        isWaiting = false;
        UnregisterListeners();

        // E.g. a captured 200 with the double button pays 400 and removes the 200 from the pool.
        if (isRewardedVideoCompleted)
            CompleteCollect(collectDoubleCurrencyLocalValue * multipliedCollectButtonMultiplier, true);
        else
        {
            // Without a reward, the button follows current video availability so the player can
            // try again.
            multipliedCollectButton.interactable = hasRewardedVideo;
            isRewardedVideoClosed = true;
        }
    }

    private void ShowAdditionalPopup(double amount)
    {
        var popup = Instantiate(popupTemplate);
        MonoSingleton<PopupManager>.Instance.Show(popup, 0f, false);
        popup.Init(amount);
    }

    private void OnDisable()
    {
        UnregisterListeners();
    }
}

/// <summary>
/// Pair of headline texts set up in the inspector; the bonus popup picks one entry at random.
/// </summary>
[System.Serializable]
public class PopupContexts
{
    public string topText;
    public string bottomText;
}
