/*
 * Shows the level-up reward popup. Init randomly picks one ad-multiplied collect button, shows the
 * next level and its bonus, and subscribes to rewarded-video load events. A plain collect pays the
 * base bonus at once. A multiplied collect shows a rewarded video and pays only after its close
 * callback has run, with isRewardedVideoCompleted and isWaiting carrying state between the reward
 * and close callbacks. Both paths end in CompleteCollect, which pays, may open an extra popup and
 * closes. Close drops every ad subscription.
 */
using GarnoNo;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupLevelUp : PopupBase
{
    public UnityAction<PopupBase, bool> OnLevelUp;


    [SerializeField] private PopupAdditionalMultiplier popupTemplate;

    [SerializeField] private Image rubyPosition = default;
    [SerializeField] private TextMeshProUGUI levelText = default;
    [SerializeField] private Button collectButton = default;
    [SerializeField] private TextMeshProUGUI levelBonusAmountText = default;
    [SerializeField] private Button collectDoubleButton = default;
    [SerializeField] private Button tripleCollectButton = default;
    [SerializeField] private Button quadrupleCollectButton = default;

    private Transform currencyBoxBuckPos;
    private RubyFlowHandler rubyFlow;

    private double levelBonusAmount;
    private float newLevel;

    private bool isRewardedVideoCompleted;
    private bool isRewardedVideoClosed;
    private bool isRewardedAdLoaded;
    private bool isWaiting;
    private bool isShowingTripleCollect;


    private bool hasRewardedVideo => MonoSingleton<AdsManager>.Instance.HasRewardedVideo();

    private Button multipliedCollectButton;
    private int multipliedCollectButtonMultiplier = 2;

    public void Init()
    {
        isRewardedAdLoaded = hasRewardedVideo;
        // This subscription stays until Close, so a video that loads later enables the multiplied
        // button.
        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoAvailabilityChangedEvent;

        collectDoubleButton.gameObject.SetActive(false);
        tripleCollectButton.gameObject.SetActive(false);
        quadrupleCollectButton.gameObject.SetActive(false);

        // These are cumulative thresholds on Random.value. Below 0.1 picks the quadruple button
        // (about 10%), below 0.4 the triple (about 30%), and anything else the double (about 60%).
        // For example, 0.25 fails the first test, passes the 0.4 test and chooses triple.
        float randValue = Random.value;
        float currentProb = 0;
        if ((currentProb += 0.1f) > randValue)
        {
            quadrupleCollectButton.gameObject.SetActive(true);
            multipliedCollectButtonMultiplier = 4;
            multipliedCollectButton = quadrupleCollectButton;
        }
        else if ((currentProb += 0.3f) > randValue)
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

        // Only the chosen multiplied button is visible, and it stays disabled until a rewarded
        // video is loaded.
        multipliedCollectButton.interactable = isRewardedAdLoaded;
        newLevel = MonoSingleton<LevelManager>.Instance.CurrentLevel + 1;
        levelText.text = string.Format("{0}", newLevel);

        levelBonusAmount = MonoSingleton<LevelManager>.Instance.GetLevelUpBonus();
        levelBonusAmountText.text = levelBonusAmount.AbbrivateNum();

        isWaiting = false;
    }

    public override void Close(float delay = 0)
    {
        MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoAvailabilityChangedEvent;
        UnregisterListeners();
        base.Close(delay);
    }

    private void Start()
    {
        rubyFlow = MonoSingleton<GameManager>.Instance.GetRubyFlowHandler();

        currencyBoxBuckPos = MonoSingleton<GameManager>.Instance.GetMainBuckTransform();
    }

    public void OnCollectButtonTap()
    {
        // isWaiting is true during the two-second wait after an ad closed without a reward, and it
        // blocks both collect buttons until OperateCloseEvent runs.
        if (isWaiting)
        {
            return;
        }

        bool canShowReviewNag = MonoSingleton<AdsManager>.Instance.CanShowInterstitial();
        MonoSingleton<AdsManager>.Instance.ShowInterstitial();
        // The review flag passed on is true only when no interstitial could be shown.
        CompleteCollect(levelBonusAmount, !canShowReviewNag);
    }

    public void OnMultipliedCollectButtonTap()
    {
        if (isWaiting)
        {
            return;
        }

        // Without a loaded video the tap does nothing, and no ad listeners are added.
        if (!MonoSingleton<AdsManager>.Instance.HasRewardedVideo())
        {
            return;
        }

        // The close and reward listeners cover only this ad show and are removed in
        // OperateCloseEvent or Close.
        RegisterListeners();
        MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
    }

    public void CompleteCollect(double amount, bool canShowReviewNag, bool isDoubleCollect = false)
    {
        // Unity's overloaded null check is true once the GameObject is destroyed, so a late call
        // returns before paying.
        if (gameObject == null) return;
        OnLevelUp?.Invoke(this, canShowReviewNag);

        MonoSingleton<GameManager>.Instance.AddRealCurrency(amount);
        rubyFlow.SpawnRubyFlowDistorted(amount, 100, 30, rubyPosition.transform, currencyBoxBuckPos);
        // Only a multiplied collect can open the extra popup, with a 50% chance (Random.Range(0,
        // 100) below 50). That popup is given the unmultiplied base bonus, not amount.
        if (isDoubleCollect)
        {
            int rnd = Random.Range(0, 100);
            if (rnd < 50)
            {
                ShowAdditionalPopup(levelBonusAmount);
            }
        }

        Close();
    }


    private void RegisterListeners()
    {
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
    }

    private void UnregisterListeners()
    {
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosed;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedReward;
    }

    private void OnRewardedVideoAvailabilityChangedEvent(string adUnit)
    {
        multipliedCollectButton.interactable = true;
    }

    private void OnRewardedVideoReceivedReward(string adUnit, string key, float value)
    {
        isRewardedVideoCompleted = true;
    }

    /// <summary>
    /// The close event can arrive before any reward was received. In that case the loading popup is
    /// shown and OperateCloseEvent runs after two seconds, so a reward callback that arrives after
    /// the close still sets isRewardedVideoCompleted in time.
    /// </summary>
    private void OnRewardedVideoClosed(string adUnit)
    {
        if (isRewardedVideoCompleted)
        {
            OperateCloseEvent();
        }
        else
        {
            isWaiting = true;
            MonoSingleton<GameManager>.Instance.ShowLoadingPopup();
            Invoke(nameof(OperateCloseEvent), 2);
        }
    }

    private void OperateCloseEvent()
    {
        MonoSingleton<GameManager>.Instance.HideLoadingPopup();
        isWaiting = false;
        UnregisterListeners();

        // When rewarded, the payout is the base bonus times the multiplier: 500 with the triple
        // button pays 1500. Otherwise the listeners are already removed and the button follows
        // current ad availability, so the player can try again.
        if (isRewardedVideoCompleted)
        {
            CompleteCollect(levelBonusAmount * multipliedCollectButtonMultiplier, false, true);
        }
        else
        {
            multipliedCollectButton.interactable = hasRewardedVideo;
            isRewardedVideoClosed = true;
        }
    }

    /// <summary>
    /// Hides the loading popup so it does not stay on screen if this popup goes away during the
    /// two-second wait. The check skips this when the GameManager instance no longer exists.
    /// </summary>
    private void OnDisable()
    {
        if (MonoSingleton<GameManager>.Instance)
        {
            MonoSingleton<GameManager>.Instance.HideLoadingPopup();
        }
    }

    private void ShowAdditionalPopup(double amount)
    {
        var adPopup = Instantiate(popupTemplate);
        MonoSingleton<PopupManager>.Instance.Show(adPopup);
        adPopup.Init(amount);
    }
}
