/*
 * Shows a bonus popup with random headline texts and one randomly chosen 2x, 3x or 4x button, and
 * animates it in after a configured delay. A plain collect shows an interstitial and pays the base
 * amount. The multiplied button plays a rewarded video and pays the base times the chosen factor
 * once the reward is confirmed, possibly after a two-second wait. A multiplied payout has an even
 * chance of opening a PopupAdditionalMultiplier for the base amount, and every payout closes the
 * popup.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GarnoNo;
using GarnoNo.Popup;
using System.Collections.Generic;

public class PopupBonus : PopupBase
{
    /// <summary>
    /// Invoked with this popup by a plain collect only when no interstitial was available at tap
    /// time.
    /// </summary>
    public UnityAction<PopupBase> OnBonusPopupCollected;

    [SerializeField] private Image rubyPosition;
    [SerializeField] private Image popupBackground;
    [SerializeField] private RectTransform content;
    [SerializeField] private TextMeshProUGUI bonusAmountText;
    [SerializeField] private TextMeshProUGUI topText;
    [SerializeField] private TextMeshProUGUI bottomText;
    [SerializeField] private List<PopupContexts> popupContexts;
    [SerializeField] private Button collectDoubleButton;
    [SerializeField] private Button tripleCollectButton;
    [SerializeField] private Button quadrupleCollectButton;

    [SerializeField] private PopupAdditionalMultiplier popupTemplate;

    private RubyFlowHandler rubyFlow;
    private Transform currencyBoxBuckPos;

    private double bonusAmount;

    private bool isRewardedVideoCompleted;
    private bool isRewardedVideoClosed;
    private bool isRewardedAdLoaded;
    private bool isWaiting;
    private bool isShowingTripleCollect;
    private bool hasEventsAdded;

    /// <summary>
    /// Factor paid by the rewarded path; Init sets it together with multipliedCollectButton, the
    /// one visible multiplied button.
    /// </summary>
    private int multipliedCollectButtonMultiplier = 2;
    private Button multipliedCollectButton;

    private bool hasRewardedVideo => MonoSingleton<AdsManager>.Instance.HasRewardedVideo();

    public void Init(double bonusAmount)
    {
        // Snapshot of video availability, used only to set the chosen button's starting state
        // below.
        isRewardedAdLoaded = hasRewardedVideo;
        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoAvailabilityChangedEvent;

        // All three multiplied buttons are hidden first so exactly one is visible after the roll.
        collectDoubleButton.gameObject.SetActive(false);
        tripleCollectButton.gameObject.SetActive(false);
        quadrupleCollectButton.gameObject.SetActive(false);
        PopupContexts context = popupContexts.GetRandom();
        topText.text = context.topText;
        bottomText.text = context.bottomText;

        float randomValue = Random.value;
        
        // Random.value splits the roll: below 0.1 gives 4x (about 10 percent), below 0.4 gives 3x
        // (about 30 percent), and the rest gives 2x; e.g. 0.25 picks the triple button.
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

        multipliedCollectButton.interactable = isRewardedAdLoaded;

        this.bonusAmount = bonusAmount;
        bonusAmountText.text = bonusAmount.AbbrivateNum();

        StartCoroutine(BonusAppearCoroutine());
    }

    public override void Close(float delay = 0)
    {
        MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoAvailabilityChangedEvent;

        base.Close(delay);
        SoundManager.PlaySound(AudioTypes.PopupCollect);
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

        // Read before the interstitial is requested, so the callback decision reflects
        // availability at the moment of the tap.
        bool isInterstitialAvailable = MonoSingleton<AdsManager>.Instance.CanShowInterstitial();

        MonoSingleton<AdsManager>.Instance.ShowInterstitial();

        if (!isInterstitialAvailable && OnBonusPopupCollected != null)
            OnBonusPopupCollected.Invoke(this);

        CompleteCollect(bonusAmount);
    }

    public void OnMultipliedCollectButtonTap()
    {
        if (isWaiting || !MonoSingleton<AdsManager>.Instance.HasRewardedVideo())
            return;

        RegisterListeners();
        MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
    }

    public void CompleteCollect(double amount, bool isDoubleCollect = false)
    {
        MonoSingleton<GameManager>.Instance.AddRealCurrency(amount);

        rubyFlow.SpawnRubyFlowDistorted(amount, 100, 30, rubyPosition.transform, currencyBoxBuckPos);

        // Random.Range(0, 100) yields 0 to 99, so values below 50 give a 50 percent chance. The
        // extra popup gets the base bonusAmount, not the multiplied one: a base of 100 paid as 300
        // by the triple button offers 150 next.
        if (isDoubleCollect)
        {
            int rnd = Random.Range(0, 100);
            if (rnd < 50) {
                ShowAdditionalPopup(bonusAmount);
            }
        }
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

    /// <summary>
    /// Any load event enables the multiplied button, even if it was disabled when Init ran.
    /// </summary>
    private void OnRewardedVideoAvailabilityChangedEvent(string adUnit)
    {
        multipliedCollectButton.interactable = true;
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

        // The listeners stay registered during this delay, so a reward arriving within two seconds
        // after the close still pays the multiplied amount.
        Invoke("OperateCloseEvent", 2f);
    }

    private void OperateCloseEvent()
    {
        MonoSingleton<GameManager>.Instance.HideLoadingPopup();

        isWaiting = false;
        UnregisterListeners();

        if (isRewardedVideoCompleted)
            CompleteCollect(bonusAmount * multipliedCollectButtonMultiplier, true);
        else
        {
            // Without a reward, the button follows current availability so the player can retry.
            multipliedCollectButton.interactable = hasRewardedVideo;
            isRewardedVideoClosed = true;
        }
    }

    private void OnDisable()
    {
        // The GameManager check lets a disable during teardown skip the loading popup when the
        // manager no longer exists.
        if(MonoSingleton<GameManager>.Instance) 
            MonoSingleton<GameManager>.Instance.HideLoadingPopup();

        UnregisterListeners();
    }

    private void ShowAdditionalPopup(double amount)
    {
        var popup = Instantiate(popupTemplate);
        popup.Init(amount);
        MonoSingleton<PopupManager>.Instance.Show(popup, 0f, false) ;
    }

    private IEnumerator BonusAppearCoroutine()
    {
        // Background starts transparent and content starts at zero scale, so nothing shows during
        // the initial wait.
        popupBackground.color = popupBackground.color.ChangeAlpha(0f);
        content.localScale = Vector3.zero;
        yield return new WaitForSeconds(MonoSingleton<GameManager>.Instance.Settings.BonusItemCrushPopupWaitTime);

        float destinationAlpha = 0.75f;
        float timer = 0f;
        float animTime = MonoSingleton<GameManager>.Instance.Settings.BonusItemCrushPopupAnimTime;

        // Background alpha rises linearly to 0.75 over the configured anim time; e.g. halfway
        // through it is 0.375.
        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;

            popupBackground.color = popupBackground.color.ChangeAlpha(t * destinationAlpha);

            yield return null;
        }

        SoundManager.PlaySound(AudioTypes.Popup, 2f);

        timer = 0f;
        animTime = 0.25f;
        float scale = 0f;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;
            float easeT = Ease.EaseOutBack(0, 1, t);

            // LerpUnclamped passes ease values above 1 through unchanged rather than capping them
            // at full size.
            scale = Mathf.LerpUnclamped(0, 1, easeT);
            content.localScale = new Vector3(scale, scale, content.localScale.z);

            yield return null;
        }
    }
}
