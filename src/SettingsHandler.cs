/*
 * Keeps the sound and no-ads toggles as PlayerPrefs-backed properties and opens the settings
 * popup, wiring its events to the handlers here. Each property reads PlayerPrefs once, on first
 * get, and caches the value. Each setter updates the cache and writes through at once. The sound
 * key used here is not the key SoundManager.Mute reads.
 */
using GarnoNo;
using GarnoNo.Popup;

using UnityEngine;
using UnityEngine.UI;

public class SettingsHandler : RGMonoBehaviour
{
#region Fields

    [SerializeField] private Button settingsButton;
    [SerializeField] private PopupSettings settingsPopupTemplate;

    private bool isInitialLoadDoneSound;
    private bool isInitialLoadDoneNoAds;

    private bool isSoundOn;
    private bool isNoAdsOn;

#endregion

#region Props

    public bool IsSoundOn
    {
        get
        {
            if (!isInitialLoadDoneSound)
            {
                // A missing key reads as 0, so sound counts as off until the player turns it on.
                isSoundOn = PlayerPrefs.GetInt(SoundSettingsKey, 0) == 1;
                isInitialLoadDoneSound = true;
            }
            return isSoundOn;
        }
        set
        {
            isSoundOn = value;
            PlayerPrefs.SetInt(SoundSettingsKey, isSoundOn ? 1 : 0);
        }
    }

    public bool IsNoAdsOn
    {
        get
        {
            if (!isInitialLoadDoneNoAds)
            {
                isNoAdsOn = PlayerPrefs.GetInt(NoAdsSettingsKey, 0) == 1;
                isInitialLoadDoneNoAds = true;
            }
            return isNoAdsOn;
        }
        set
        {
            isNoAdsOn = value;
            PlayerPrefs.SetInt(NoAdsSettingsKey, isNoAdsOn ? 1 : 0);
        }
    }

#endregion

#region On tap

    public void OnSettingsTap()
    {
        // A new popup is created on each tap, and the handlers subscribe to that instance only.
        var popupSettings = Instantiate(settingsPopupTemplate);
        PopupManager.Instance.Show(popupSettings, 0f, false);
        // Only the sound state is passed to the popup.
        popupSettings.Init(IsSoundOn);
        popupSettings.OnLeaderboardStateChange += OnLeaderboardButtonTap;
        popupSettings.OnSoundStateChange += OnSoundButtonTap;
        popupSettings.OnNoAdsStateChange += OnNoAdsButtonTap;

        SoundManager.PlaySound(AudioTypes.TabSelect, 3f);
    }

    public void OnLeaderboardButtonTap()
    {
        GameCenterManager.Instance.ShowLeaderboard();
    }

    public void OnSoundButtonTap()
    {
        // Flips the sound flag; the setter stores the new value in PlayerPrefs immediately.
        if (IsSoundOn)
        {
            IsSoundOn = false;
        }
        else
        {
            IsSoundOn = true;
        }
    }

    public void OnNoAdsButtonTap()
    {
    }

#endregion

#region Config

    private static readonly string SoundSettingsKey = "SoundSettings";
    private static readonly string NoAdsSettingsKey = "NoAdsSettings";

#endregion
}
