/*
 * Drives banner, interstitial and rewarded video ads through the MoPub Android plugin, initialises
 * Presage alongside it and tracks Adjust events for shows and clicks. Start registers every ad
 * unit as not loaded, initialises the SDK and waits for its initialised event. That handler hooks
 * the remaining callbacks, requests the first rewarded video and, after a short delay, the first
 * interstitial and the banner. Load callbacks set a unit's flag in adUnitToLoadedMapping, and
 * dismiss or expiry callbacks clear it and request a replacement. Interstitials are gated by
 * purchase state, the tutorial lock and intervals measured from times saved in PlayerPrefs, so the
 * gaps persist across restarts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameAnalyticsSDK;
using PresageLib;
using GarnoNo;
using UnityEngine;

public class AdsManager : MonoSingleton<AdsManager>
{
    /// <summary>
    /// Millisecond timestamps of the last interstitial and rewarded requests; the request methods
    /// skip any request made within 10 ms of the previous one.
    /// </summary>
    private double lastRequestedTime;
    private double lastRequestedRewardedTime;
    /// <summary>
    /// Seconds that must pass after a rewarded payout before an interstitial may show;
    /// CanShowInterstitial multiplies this by 1000.
    /// </summary>
    private int interstitialBlockSeconds;

    /// <summary>
    /// Tracks, per ad unit, whether an ad is loaded and ready; Start adds the keys once and
    /// CheckAdWithUnitId reads them.
    /// </summary>
    private readonly Dictionary<string, bool> adUnitToLoadedMapping = new Dictionary<string, bool>();

    /// <summary>
    /// Minimum gap between interstitials in seconds, taken from ABManager, which falls back to its
    /// default when no FirebaseManager exists.
    /// </summary>
    public int InterstitalIntervalSeconds => MonoSingleton<ABManager>.Instance.FirebaseAdsInterval;

    private readonly string[] _bannerAdUnits = { "BANNER_AD_UNIT_ID" };
    private readonly string[] _interstitialAdUnits = { "INTERSTITIAL_AD_UNIT_ID" };
    private readonly string[] _rewardedVideoAdUnits = { "REWARDED_VIDEO_AD_UNIT_ID" };

    /// <summary>
    /// When false, the banner is cleared once IAP is initialised, and interstitials are neither
    /// requested nor shown.
    /// </summary>
    private bool hasAds => MonoSingleton<PurchaseManager>.Instance.HasAds;

    /// <summary>
    /// Stored as an invariant-culture string because PlayerPrefs has no double type; a missing key
    /// reads as 0, so this interval never holds back the first interstitial.
    /// </summary>
    public double LastIntersShowedTime
    {
        get
        {
            return System.Convert.ToDouble(PlayerPrefs.GetString("LastIntersShowedTimeKey", "0"), CultureInfo.InvariantCulture);
        }
        set
        {
            PlayerPrefs.SetString("LastIntersShowedTimeKey", value.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Set when a rewarded video pays out; it uses the same invariant-culture storage and 0 default
    /// as LastIntersShowedTime.
    /// </summary>
    public double LastRewardedShowedTime
    {
        get
        {
            return System.Convert.ToDouble(PlayerPrefs.GetString("LastRewardedShowedTimeKey", "0"), CultureInfo.InvariantCulture);
        }
        set
        {
            PlayerPrefs.SetString("LastRewardedShowedTimeKey", value.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// While true, interstitials and rewarded videos are neither shown nor reported as available.
    /// </summary>
    public bool LockedDuringTutorial { get; set; }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so unit IDs must be distinct across the three
    /// arrays and this must run only once per instance.
    /// </summary>
    void AddAdUnitsToStateMaps(IEnumerable<string> adUnits)
    {
        foreach (var adUnit in adUnits)
        {
            adUnitToLoadedMapping.Add(adUnit, false);
        }
    }

    void Start()
    {
        AddAdUnitsToStateMaps(_bannerAdUnits);
        AddAdUnitsToStateMaps(_interstitialAdUnits);
        AddAdUnitsToStateMaps(_rewardedVideoAdUnits);

        // The SDK is configured with the banner unit; the plugins for every unit are loaded
        // separately below.
        var adUnitId = _bannerAdUnits[0];

        var sdkConfiguration = new MoPubBase.SdkConfiguration
        {
            AdUnitId = adUnitId,
            MediationSettings = new MoPubBase.MediationSetting.AdMob[]
            {
                new MoPubBase.MediationSetting.AdMob
                {
                    {
                        "npa", "0"
                    }
                }
            },

            NetworksToInit = new[]
            {
                MoPubBase.RewardedNetwork.Chartboost
            }
        };

        // A Presage failure is only reported to GameAnalytics as a debug error, so MoPub
        // initialisation still proceeds.
        try
        {
            Presage.Initialize("PRESAGE_API_KEY");
        }
        catch (System.Exception e)
        {
            GameAnalytics.NewErrorEvent(GAErrorSeverity.Debug, "Android Pressage Initialize fail: " + e.Message);
        }

        MoPubAndroid.InitializeSdk(sdkConfiguration);

        MoPubAndroid.LoadBannerPluginsForAdUnits(_bannerAdUnits);
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(_interstitialAdUnits);
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(_rewardedVideoAdUnits);

        // The handler unsubscribes itself, so its setup runs for a single initialised event.
        MoPubManager.OnSdkInitalizedEvent += OnSdkInitializedEvent;
    }

    /// <summary>
    /// Grants consent, starts the banner and interstitial routine, hooks the rewarded, show and
    /// click callbacks, then schedules the first rewarded request.
    /// </summary>
    void OnSdkInitializedEvent(string adUnitId)
    {
        MoPubAndroid.ReportApplicationOpen();
        MoPubAndroid.PartnerApi.GrantConsent();

        StartCoroutine(InitializeBannerAndInterstitialAdsRoutine());

        MoPubManager.OnRewardedVideoLoadedEvent += AdLoaded;
        MoPubManager.OnRewardedVideoClosedEvent += AdRewardDismissed;
        MoPubManager.OnRewardedVideoExpiredEvent += AdRewardDismissed;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;

        MoPubManager.OnSdkInitalizedEvent -= OnSdkInitializedEvent;

        MoPubManager.OnInterstitialClickedEvent += OnInterstitialAdClickedEvent;
        MoPubManager.OnInterstitialShownEvent += OnInterstitialShownEvent;
        MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShownEvent;
        MoPubManager.OnRewardedVideoClickedEvent += OnRewardedVideoClickedEvent;

        StartCoroutine(RequestInitialAdsWithDelay());
    }

    /// <summary>
    /// Waits 0.1 s, then requests the first rewarded video directly, bypassing the 10 ms throttle
    /// and the mediation settings used in RequestRewardedVideo.
    /// </summary>
    IEnumerator RequestInitialAdsWithDelay()
    {
        yield return new WaitForSeconds(0.1f);
        MoPubAndroid.RequestRewardedVideo(_rewardedVideoAdUnits.First());
    }

    /// <summary>
    /// The interstitial load, dismiss and expiry handlers are subscribed only here, after the first
    /// request. The banner is always created and is destroyed after IAP initialisation if HasAds is
    /// false.
    /// </summary>
    IEnumerator InitializeBannerAndInterstitialAdsRoutine()
    {
        yield return new WaitForSeconds(0.1f);

        MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits.First(), string.Empty, string.Empty);
        MoPubManager.OnInterstitialLoadedEvent += IntersLoaded;
        MoPubManager.OnInterstitialDismissedEvent += AdIntersDismissed;
        MoPubManager.OnInterstitialExpiredEvent += AdIntersDismissed;

        CreateBanner();

        // Holds this coroutine until purchases are initialised, so HasAds is read only after that
        // point.
        yield return new WaitUntil(() => MonoSingleton<PurchaseManager>.Instance.IsIAPInitialized);

        if (!MonoSingleton<PurchaseManager>.Instance.HasAds)
        {
            ClearBanner();
        }
    }

    public void CreateBanner()
    {
        MoPubAndroid.CreateBanner(_bannerAdUnits.First(), MoPubBase.AdPosition.BottomCenter);
    }

    /// <summary>
    /// Interstitial loads are recorded the same way as rewarded loads; expiry and dismissal both go
    /// through AdIntersDismissed.
    /// </summary>
    void IntersLoaded(string adUnit)
    {
        AdLoaded(adUnit);
    }

    void AdLoaded(string adUnit)
    {
        adUnitToLoadedMapping[adUnit] = true;
    }

    /// <summary>
    /// Clears the loaded flag before requesting the next interstitial; the request returns early
    /// only while the flag is still true.
    /// </summary>
    void AdIntersDismissed(string adUnit)
    {
        adUnitToLoadedMapping[adUnit] = false;
        RequestInterstitial();
    }

    /// <summary>
    /// RequestRewardedVideo does not read the loaded flag, so clearing the flag after the call
    /// still lets the request go out unless it is throttled.
    /// </summary>
    public void AdRewardDismissed(string adUnit)
    {
        RequestRewardedVideo();
        adUnitToLoadedMapping[adUnit] = false;
    }

    /// <summary>
    /// Recording the payout time starts the interstitialBlockSeconds window that
    /// CanShowInterstitial checks.
    /// </summary>
    void OnRewardedVideoReceivedReward(string adUnit, string label, float amount)
    {
        LastRewardedShowedTime = Helper.CurrentTimeSpan().TotalMilliseconds;
    }

    void OnInterstitialShownEvent(string adUnit)
    {
        TrackAdjustEvent("INTERSTITIAL_SHOWN_EVENT_TOKEN");
    }

    void OnInterstitialAdClickedEvent(string adUnit)
    {
        TrackAdjustEvent("INTERSTITIAL_CLICKED_EVENT_TOKEN");
    }

    void OnRewardedVideoShownEvent(string adUnit)
    {
        TrackAdjustEvent("REWARDED_SHOWN_EVENT_TOKEN");
    }

    void OnRewardedVideoClickedEvent(string adUnit)
    {
        TrackAdjustEvent("REWARDED_CLICKED_EVENT_TOKEN");
    }

    /// <summary>
    /// Sends an Adjust event with the given token; each show or click callback passes its own
    /// token.
    /// </summary>
    void TrackAdjustEvent(string key)
    {
        var adjustEvent = new com.adjust.sdk.AdjustEvent(key);
        com.adjust.sdk.Adjust.trackEvent(adjustEvent);
    }

    public void ClearBanner()
    {
        Debug.Log("Banner Cleared");

        MoPubAndroid.DestroyBanner(_bannerAdUnits.First());
    }

    /// <summary>
    /// The show time is saved before the SDK call regardless of the outcome, so the interval starts
    /// from this attempt.
    /// </summary>
    public void ShowInterstitial()
    {
        if (!hasAds || LockedDuringTutorial)
        {
            return;
        }

        var now = Helper.CurrentTimeSpan().TotalMilliseconds;

        if (CanShowInterstitial())
        {
            LastIntersShowedTime = now;
            MoPubAndroid.ShowInterstitialAd(_interstitialAdUnits.First());
        }
    }

    /// <summary>
    /// Skipped when HasAds is false or an ad is already loaded. Example: a dismissal at now=5000
    /// with lastRequestedTime=4995 gives 5 ms, which is not over 10, so no request is sent.
    /// </summary>
    void RequestInterstitial()
    {
        if (!hasAds || CheckAdWithUnitId(_interstitialAdUnits.First()))
        {
            return;
        }

        var now = Helper.CurrentTimeSpan().TotalMilliseconds;

        if (now - lastRequestedTime > 10)
        {
            MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits.First(), string.Empty, string.Empty);
            lastRequestedTime = now;
        }
    }

    /// <summary>
    /// Unlike RequestInterstitial, this ignores purchase state and the loaded flag and sends AdMob
    /// mediation settings with the request.
    /// </summary>
    void RequestRewardedVideo()
    {
        var now = Helper.CurrentTimeSpan().TotalMilliseconds;

        if (now - lastRequestedRewardedTime > 10)
        {
            var rewardedVideoAdUnitId = _rewardedVideoAdUnits.First();

            var mediationSettings = new List<MoPubBase.MediationSetting>
            {
                new MoPubBase.MediationSetting.AdMob
                {
                    {
                        "npa", "0"
                    }
                }
            };

            MoPubAndroid.RequestRewardedVideo(rewardedVideoAdUnitId, mediationSettings);
            lastRequestedRewardedTime = now;
        }
    }

    /// <summary>
    /// Example: with a 30 s interval, a last show at 100000 ms and now at 125000 ms, 25000 is less
    /// than 30000, so this returns false and requests an interstitial; the request does nothing if
    /// one is already loaded.
    /// </summary>
    public bool CanShowInterstitial()
    {
        if (LockedDuringTutorial)
        {
            return false;
        }

        var now = Helper.CurrentTimeSpan().TotalMilliseconds;

        if (CheckAdWithUnitId(_interstitialAdUnits.First())
            && (now - LastIntersShowedTime >= InterstitalIntervalSeconds * 1000)
            && (now - LastRewardedShowedTime >= interstitialBlockSeconds * 1000))
        {
            return true;
        }

        RequestInterstitial();

        return false;
    }

    /// <summary>
    /// Shows without checking availability, so callers can use HasRewardedVideo first.
    /// </summary>
    public void ShowRewardBasedVideo()
    {
        if (LockedDuringTutorial)
        {
            return;
        }

        MoPubAndroid.ShowRewardedVideo(_rewardedVideoAdUnits.First());
    }

    /// <summary>
    /// A missing video triggers a throttled request, so polling this method also refills the unit.
    /// </summary>
    public bool HasRewardedVideo()
    {
        if (LockedDuringTutorial)
        {
            return false;
        }

        if (MoPubAndroid.HasRewardedVideo(_rewardedVideoAdUnits.First()))
            return true;

        RequestRewardedVideo();
        return false;
    }

    /// <summary>
    /// Throws KeyNotFoundException for any unit that Start did not register.
    /// </summary>
    bool CheckAdWithUnitId(string unitId)
    {
        return adUnitToLoadedMapping[unitId];
    }
}
