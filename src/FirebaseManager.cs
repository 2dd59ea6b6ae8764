using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase;
using UnityEngine;
using Firebase.RemoteConfig;
using GarnoNo;

/// <summary>
/// Controls Firebase and Remote Config
/// </summary>
public class FirebaseManager : MonoSingleton<FirebaseManager>
{
    private const int kMaxLogSize = 16382;

    protected bool isFirebaseInitialized = false;

    private string logText = String.Empty;

    // Checks that the required dependencies to use Firebase are available,
    // and fixes them if possible.
    public void StartFirebase()
    {
        // The continuation runs on a thread-pool thread, not Unity's main thread.
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            // Result rethrows if the dependency task faulted, so the error branch below is never
            // reached in that case.
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                SetDefaults();
                FetchDataAsync();
            }
            else
            {
                Debug.LogError(String.Format(
               "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                // Firebase Unity SDK is not safe to use here.
            }
        });
    }

    public Task FetchDataAsync()
    {
        // FetchAsync only fetches new data if the current data is older than the provided
        // timespan.  Otherwise it assumes the data is "recent enough", and does nothing.
        // Here the timespan is set to 3 hours.
        Task fetchTask =
        FirebaseRemoteConfig.FetchAsync(TimeSpan.FromHours(3));

        // Activation waits for the fetch task to finish, so new values apply from the next
        // GetValue.
        return fetchTask.ContinueWith(FetchComplete);
    }

    public void SetDefaults()
    {
        Dictionary<string, object> defaults = new Dictionary<string, object>();

        // These are the values that are used if we haven't fetched data from the
        // server
        // yet, or if we ask for values that the server doesn't have:
        defaults.Add("ads_interval", Constants.FirebaseKeys.ADS_DEFAULT);
        defaults.Add("group_id", Constants.FirebaseKeys.GROUP_DEFAULT);
        defaults.Add("offline_earnings_multiplier", Constants.FirebaseKeys.OFFLINE_EARNINGS_MULTIPLIER_DEFAULT);
        defaults.Add("offline_earnings_max_seconds", Constants.FirebaseKeys.OFFLINE_EARNINGS_MAX_SECONDS_DEFAULT);

        FirebaseRemoteConfig.SetDefaults(defaults);


        // Set only after defaults are registered; until then the getters use fallbacks
        // that match these defaults.
        isFirebaseInitialized = true;
    }

    private void FetchComplete(Task fetchTask)
    {
        // FirebaseRemoteConfig.ActivateFetched() will apply the new values, so
        // that future calls to GetValue will return the new values
        FirebaseRemoteConfig.ActivateFetched();
    }

    public int GetAdsInterval()
    {
        // The fallback 100 must stay equal to the "ads_interval" default.
        long adsInterval = isFirebaseInitialized ? FirebaseRemoteConfig.GetValue("ads_interval").LongValue : Constants.FirebaseKeys.ADS_DEFAULT;
        // Narrowing to int truncates any remote value outside the int range.
        return (int)adsInterval;
    }

    public int GetOfflineEarningsMaxSeconds()
    {
        long maxSeconds;

        maxSeconds = isFirebaseInitialized ? FirebaseRemoteConfig.GetValue("offline_earnings_max_seconds").LongValue : Constants.FirebaseKeys.OFFLINE_EARNINGS_MAX_SECONDS_DEFAULT;
        return (int)maxSeconds;
    }

    public double GetOfflineEarningsMultiplier()
    {
        return isFirebaseInitialized ? FirebaseRemoteConfig.GetValue("offline_earnings_multiplier").DoubleValue : Constants.FirebaseKeys.OFFLINE_EARNINGS_MULTIPLIER_DEFAULT;
    }

}
