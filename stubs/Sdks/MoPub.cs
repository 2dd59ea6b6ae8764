// Stand-in for the MoPub Unity SDK (global namespace): a plain ad network whose events come on later frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubBase
{
    public enum AdPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        Centered,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public struct SdkConfiguration
    {
        public string AdUnitId;
        public MediationSetting[] MediationSettings;
        public RewardedNetwork[] NetworksToInit;
    }

    public class MediationSetting : Dictionary<string, object>
    {
        public MediationSetting(string adVendor)
        {
            Add("adVendor", adVendor);
        }

        public class AdMob : MediationSetting
        {
            public AdMob() : base("AdMob")
            {
            }
        }
    }

    public class RewardedNetwork
    {
        public static readonly RewardedNetwork Chartboost = new RewardedNetwork("Chartboost");

        private readonly string name;

        private RewardedNetwork(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}

/// <summary>
/// The ad network: a requested ad is loaded one frame later, a shown rewarded video is always watched to the end.
/// </summary>
public class MoPubAndroid : MoPubBase
{
    private static readonly HashSet<string> loadedInterstitials = new HashSet<string>();
    private static readonly HashSet<string> loadedRewardedVideos = new HashSet<string>();
    private static readonly HashSet<string> banners = new HashSet<string>();

    public static class PartnerApi
    {
        public static void GrantConsent()
        {
            Debug.Log("MoPub: consent granted");
        }
    }

    /// <summary>
    /// Initialisation always succeeds here, and MediationSettings are never read; the real SDK
    /// initialises its native library and mediated networks, and passes those settings on to them.
    /// </summary>
    public static void InitializeSdk(SdkConfiguration configuration)
    {
        var networks = configuration.NetworksToInit == null ? "" : string.Join<RewardedNetwork>(", ", configuration.NetworksToInit);
        Debug.Log("MoPub: initialising with " + configuration.AdUnitId + " (networks: " + networks + ")");
        SdkDispatcher.Later(() => MoPubManager.SdkInitialized(configuration.AdUnitId));
    }

    /// <summary>
    /// Each of the three plugin-loading calls only prints a line here; the real SDK sets up a
    /// native plugin for each ad unit, and later requests for that unit need it.
    /// </summary>
    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds)
    {
        Debug.Log("MoPub: banner plugins loaded for " + string.Join(", ", adUnitIds));
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
        Debug.Log("MoPub: interstitial plugins loaded for " + string.Join(", ", adUnitIds));
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
        Debug.Log("MoPub: rewarded video plugins loaded for " + string.Join(", ", adUnitIds));
    }

    public static void ReportApplicationOpen(string iTunesAppId = null)
    {
        Debug.Log("MoPub: application open reported");
    }

    /// <summary>
    /// Every request loads here, a repeated one too; the real SDK can fail to fill a request and
    /// then raises a load-failure event instead.
    /// </summary>
    public static void RequestRewardedVideo(string adUnitId, List<MediationSetting> mediationSettings = null)
    {
        Debug.Log("MoPub: rewarded video requested for " + adUnitId);
        SdkDispatcher.Later(() =>
        {
            loadedRewardedVideos.Add(adUnitId);
            MoPubManager.RewardedVideoLoaded(adUnitId);
        });
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
    {
        Debug.Log("MoPub: interstitial requested for " + adUnitId);
        SdkDispatcher.Later(() =>
        {
            loadedInterstitials.Add(adUnitId);
            MoPubManager.InterstitialLoaded(adUnitId);
        });
    }

    /// <summary>
    /// Only the id is remembered and nothing appears on screen, unlike the real SDK, which shows a
    /// banner at the given position.
    /// </summary>
    public static void CreateBanner(string adUnitId, AdPosition position)
    {
        banners.Add(adUnitId);
        Debug.Log("MoPub: banner " + adUnitId + " created at " + position);
    }

    public static void DestroyBanner(string adUnitId)
    {
        Debug.Log(banners.Remove(adUnitId) ? "MoPub: banner " + adUnitId + " destroyed" : "MoPub: no banner " + adUnitId + " to destroy");
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        if (!loadedInterstitials.Remove(adUnitId))
        {
            Debug.Log("MoPub: no interstitial loaded for " + adUnitId + ", nothing shown");
            return;
        }

        Debug.Log("MoPub: interstitial " + adUnitId + " shown");
        SdkDispatcher.Later(() => MoPubManager.InterstitialShown(adUnitId), () => MoPubManager.InterstitialDismissed(adUnitId));
    }

    public static void ShowRewardedVideo(string adUnitId, string customData = null)
    {
        if (!loadedRewardedVideos.Remove(adUnitId))
        {
            Debug.Log("MoPub: no rewarded video loaded for " + adUnitId + ", nothing shown");
            return;
        }

        Debug.Log("MoPub: rewarded video " + adUnitId + " shown and watched to the end");
        // The reward label and amount are fixed here; the real SDK passes the ones set for the ad
        // unit on the ad server.
        SdkDispatcher.Later(
            () => MoPubManager.RewardedVideoShown(adUnitId),
            () => MoPubManager.RewardedVideoReceivedReward(adUnitId, "reward", 1f),
            () => MoPubManager.RewardedVideoClosed(adUnitId));
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return loadedRewardedVideos.Contains(adUnitId);
    }
}

/// <summary>
/// The ad network's events, raised by MoPubAndroid on later frames. Nothing here expires and no viewer clicks an ad.
/// </summary>
public static class MoPubManager
{
#pragma warning disable CS0067 // The clicked and expired events are subscribed to but never raised.
    public static event Action<string> OnSdkInitalizedEvent;
    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;
    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string> OnRewardedVideoClickedEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
#pragma warning restore CS0067

    internal static void SdkInitialized(string adUnitId) => OnSdkInitalizedEvent?.Invoke(adUnitId);

    internal static void InterstitialLoaded(string adUnitId) => OnInterstitialLoadedEvent?.Invoke(adUnitId);

    internal static void InterstitialShown(string adUnitId) => OnInterstitialShownEvent?.Invoke(adUnitId);

    internal static void InterstitialDismissed(string adUnitId) => OnInterstitialDismissedEvent?.Invoke(adUnitId);

    internal static void RewardedVideoLoaded(string adUnitId) => OnRewardedVideoLoadedEvent?.Invoke(adUnitId);

    internal static void RewardedVideoShown(string adUnitId) => OnRewardedVideoShownEvent?.Invoke(adUnitId);

    internal static void RewardedVideoReceivedReward(string adUnitId, string label, float amount) => OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount);

    internal static void RewardedVideoClosed(string adUnitId) => OnRewardedVideoClosedEvent?.Invoke(adUnitId);
}
