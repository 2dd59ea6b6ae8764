/*
 * Runs the settings popup, which toggles sound and haptics, restores purchases, starts ad removal
 * and raises a callback for those actions. It also grants a one-time currency reward for each of
 * two Instagram buttons. Init shows the current sound, haptic, ad and Instagram-tap state on the
 * buttons. It also subscribes to purchase completion, so a finished ad-removal purchase disables
 * its button. OnSettingsClosed removes that subscription before closing. The sound and haptic
 * toggles flip global static flags and update their sprite or animator at once.
 */
using System.Collections;
using System.Collections.Generic;
using GarnoNo;
using GarnoNo.Haptic;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupSettings : PopupBase
{
    public UnityAction OnLeaderboardStateChange;
    public UnityAction OnSoundStateChange;
    public UnityAction OnNoAdsStateChange;
    public UnityAction OnHapticStateChange;
    public UnityAction OnRestoreStateChange;
    
    [SerializeField] private Button leaderboardButton = default;
    [SerializeField] private Button restoreButton = default;
    [SerializeField] private Button noAdsButton = default;
    [SerializeField] private GameObject muteButton = default;
    [SerializeField] private Sprite soundOnSprite = default;
    [SerializeField] private Sprite soundOffSprite = default;
    [SerializeField] private GameObject hapticButton = default;
    [SerializeField] private GameObject RubyInstagram = default;
    [SerializeField] private GameObject ZENTETRAInstagram = default;
    private Animator rubyInstagramAnimator;
    private Animator zentetraInstagramAnimator;

    public void Init(bool isSoundOn)
    {
        hapticButton.GetComponent<Animator>().SetBool("IsActive", !RubyHapticManager.IsDisabled);
        muteButton.GetComponent<Image>().sprite = SoundManager.Mute ? soundOffSprite : soundOnSprite;
        // The no-ads button is tappable only while PurchaseManager reports ads as still on.
        noAdsButton.interactable = MonoSingleton<PurchaseManager>.Instance.HasAds;

        // This subscription is paired with the removal in OnSettingsClosed.
        MonoSingleton<PurchaseManager>.Instance.OnPurchaseCompleted += OnPurchase;
        
        
        rubyInstagramAnimator = RubyInstagram.GetComponent<Animator>();
        zentetraInstagramAnimator = ZENTETRAInstagram.GetComponent<Animator>();
        
        // Each Instagram button animates as active until its tapped flag has been stored.
        rubyInstagramAnimator.SetBool("IsActive", !IDUserDataManager.Instance.IsRubyInstagramTapped);
        zentetraInstagramAnimator.SetBool("IsActive", !IDUserDataManager.Instance.IsZENTETRAInstagramTapped);
        
        SoundManager.PlaySound(AudioTypes.Popup, 2);
    }

    public void DisableNoAdsButton()
    {
        noAdsButton.interactable = false;
    }

    public void OnLeaderboardButtonTap()
    {
        OnLeaderboardStateChange?.Invoke();
        SoundManager.PlaySound(AudioTypes.ButtonClick, 3);
    }
    
    public void OnRestoreButtonTap()
    {
        MonoSingleton<PurchaseManager>.Instance.RestorePurchases();
        OnRestoreStateChange?.Invoke();
        SoundManager.PlaySound(AudioTypes.ButtonClick, 3);
    }

    public void OnSoundButtonTap()
    {
        // The icon follows the new Mute value, and the click sound plays after the flip.
        SoundManager.Mute = !SoundManager.Mute;
        muteButton.GetComponent<Image>().sprite = SoundManager.Mute ? soundOffSprite : soundOnSprite;
        SoundManager.PlaySound(AudioTypes.ButtonClick, 3);
        OnSoundStateChange?.Invoke();
    }

    public void OnNoAdsButtonTap()
    {
        MonoSingleton<PurchaseManager>.Instance.RemoveAds();
        OnNoAdsStateChange?.Invoke();
        SoundManager.PlaySound(AudioTypes.ButtonClick, 3);
    }

    public void OnHapticTouchTap()
    {
        // The animator's IsActive mirrors haptics being enabled, which is the inverse of
        // IsDisabled.
        RubyHapticManager.IsDisabled = !RubyHapticManager.IsDisabled;
        hapticButton.GetComponent<Animator>().SetBool("IsActive", !RubyHapticManager.IsDisabled);
    }

    public void OnSettingsClosed()
    {
        MonoSingleton<PurchaseManager>.Instance.OnPurchaseCompleted -= OnPurchase;
        Close();
        SoundManager.PlaySound(AudioTypes.ButtonClick, 3);
    }

    private void OnPurchase(string id)
    {
        // Only the ad-removal product id disables the button, and other purchases are ignored.
        if (id == "removeads")
        {
            DisableNoAdsButton();
        }
    }

    public void OnRubyInstagramButtonTap()
    {
        // The tapped flag is set before the link opens; only the first tap is rewarded.
        bool isFirstTap = !IDUserDataManager.Instance.IsRubyInstagramTapped;
        IDUserDataManager.Instance.IsRubyInstagramTapped = true;
        Application.OpenURL("instagram://user?username=examplestudio");
        SoundManager.PlaySound(AudioTypes.ButtonClick, 3);
        if (isFirstTap)
        {
            StartCoroutine(GiveInstagramRewardCoroutine(1));
        }
    }
    
    public void OnZENTETRAInstagramButtonTap()
    {
        // This follows the same first-tap pattern as the other Instagram button.
        bool isFirstTap = !IDUserDataManager.Instance.IsZENTETRAInstagramTapped;
        IDUserDataManager.Instance.IsZENTETRAInstagramTapped = true;
        Application.OpenURL("instagram://user?username=examplepublisher");

        SoundManager.PlaySound(AudioTypes.ButtonClick, 3);
        if (isFirstTap)
        {
            StartCoroutine(GiveInstagramRewardCoroutine(2));
        }
    }

    /// <summary>
    /// type 1 belongs to the first Instagram button and 2 to the second, while any other value only
    /// pays. After a 0.2 s delay, the matching animator is turned off.
    /// </summary>
    private IEnumerator GiveInstagramRewardCoroutine(int type)
    {
        yield return new WaitForSeconds(0.2f);
        
        switch (type)
        {
            case 1:
                rubyInstagramAnimator.SetBool("IsActive", false);
                break;
            case 2:
                zentetraInstagramAnimator.SetBool("IsActive", false);
                break;
        }
        
        // The same 200 is added to both Currency and VisibleCurrency.
        IDUserDataManager.Instance.Currency += 200;
        IDUserDataManager.Instance.VisibleCurrency += 200;
    }
}
