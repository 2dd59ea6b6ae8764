/*
 * Extends the base user data manager with player values kept in PlayerPrefs. Most properties load
 * their key only on first read and then serve the cached field, while every setter writes straight
 * through. The two double values are stored as invariant-culture strings and raise their update
 * callbacks when set. Init starts analytics and Firebase before the base initialisation and then
 * corrects a negative currency. AddUserExp gets the current level's experience window from
 * LevelManager and caps UserExp at its upper edge.
 */
using System;
using System.Globalization;
using UnityEngine.Events;
using GameAnalyticsSDK;
using GarnoNo;
using GarnoNo.Obsolete;
using UnityEngine;

public class IDUserDataManager : RGUserDataManager
{
    private static readonly string UserExpKey = "UserExp";

    public UnityAction<double> OnUserExpUpdate;
    public UnityAction<double> OnCollectCurrencyUpdate;

    private static readonly string FirstTapKey = "FirstTap";

    private static readonly string CollectCurrencyKey = "CollectCurrency";
    private static readonly string FirstOfflinePopupShownKey = "FirstOfflinePopupShown";
    public static readonly string FirstDayKey = "FirstDay";
    public static readonly string CUSTOM_FACTORY = "CustomFactory";
    public static readonly string BG_COLOR_KEY = "BGColor";
    private static readonly string UnlockedFactoriesKey = "UnlockedFactories";

    private static readonly string RubyInstagramKey = "RubyInstagram";
    private bool isRubyInstagramLoaded;
    private bool isRubyInstagramTapped;

    private static readonly string ZENTETRAInstagramKey = "ZENTETRAInstagram";
    private bool isZENTETRAInstagramLoaded;
    private bool isZENTETRAInstagramTapped;

    private bool isFirstDayLoaded;
    private int firstDay;

    private static readonly string MissedDoubleCollectChancesKey =
        "MissedDoubleCollectChances";

    private static readonly string ShowTripleCollectKey = "ShowTripleCollect";
    public int tripleCollectThreshold = 5;

    /// <summary>
    /// The `as` cast gives null unless the registered RGUserDataManager singleton really is an
    /// IDUserDataManager.
    /// </summary>
    public static IDUserDataManager Instance =>
        MonoSingleton<RGUserDataManager>.Instance as IDUserDataManager;

    /// <summary>
    /// Stored as int 1 for tapped and 0 otherwise. Any saved value other than 1 reads as false.
    /// </summary>
    public bool IsRubyInstagramTapped
    {
        get
        {
            if (!isRubyInstagramLoaded)
            {
                isRubyInstagramTapped = PlayerPrefs.GetInt(RubyInstagramKey, 0) == 1;
                isRubyInstagramLoaded = true;
            }

            return isRubyInstagramTapped;
        }
        set
        {
            isRubyInstagramTapped = value;
            PlayerPrefs.SetInt(RubyInstagramKey, value ? 1 : 0);
        }
    }

    public bool IsZENTETRAInstagramTapped
    {
        get
        {
            if (!isZENTETRAInstagramLoaded)
            {
                isZENTETRAInstagramTapped = PlayerPrefs.GetInt(ZENTETRAInstagramKey, 0) == 1;
                isZENTETRAInstagramLoaded = true;
            }

            return isZENTETRAInstagramTapped;
        }
        set
        {
            isZENTETRAInstagramTapped = value;
            PlayerPrefs.SetInt(ZENTETRAInstagramKey, value ? 1 : 0);
        }
    }

    public int FirstDay
    {
        get
        {
            if (!isFirstDayLoaded)
            {
                firstDay = PlayerPrefs.GetInt(FirstDayKey, 0);
                isFirstDayLoaded = true;
            }

            return firstDay;
        }
        set
        {
            firstDay = value;
            PlayerPrefs.SetInt(FirstDayKey, firstDay);
        }
    }

    /// <summary>
    /// Not cached, so every get and set goes straight to PlayerPrefs, defaulting to 0.
    /// </summary>
    public int IsFirstTapDone
    {
        get => PlayerPrefs.GetInt(FirstTapKey, 0);
        set => PlayerPrefs.SetInt(FirstTapKey, value);
    }

    #region UserExp

    private bool isUserExpLoaded;
    private double userExp;

    private double collectCurrency;

    public double UserExp
    {
        get
        {
            if (!isUserExpLoaded)
            {
                // Doubles are persisted as strings because PlayerPrefs has no double type; this
                // parse and ToString both use the invariant culture, so a locale change keeps them.
                userExp = Convert.ToDouble(PlayerPrefs.GetString(UserExpKey, "0"), CultureInfo.InvariantCulture);
                isUserExpLoaded = true;
            }

            return userExp;
        }
        set
        {
            userExp = value;
            PlayerPrefs.SetString(UserExpKey, userExp.ToString(CultureInfo.InvariantCulture));
            // Listeners receive the value after it has already been saved.
            OnUserExpUpdate?.Invoke(userExp);
        }
    }

    /// <summary>
    /// Uses the same lazy, invariant-culture string scheme as UserExp under its own key. Setting it
    /// fires OnCollectCurrencyUpdate with the new total.
    /// </summary>
    public double CollectCurrency
    {
        get
        {
            if (!isCollectCurrencyLoaded)
            {
                collectCurrency = Convert.ToDouble(PlayerPrefs.GetString(CollectCurrencyKey, "0"), CultureInfo.InvariantCulture);
                isCollectCurrencyLoaded = true;
            }

            return collectCurrency;
        }
        set
        {
            collectCurrency = value;
            PlayerPrefs.SetString(CollectCurrencyKey, collectCurrency.ToString(CultureInfo.InvariantCulture));
            OnCollectCurrencyUpdate?.Invoke(collectCurrency);
        }
    }

    private bool isCollectCurrencyLoaded;


    #endregion

    public override void Init()
    {
        // These services are started ahead of base.Init.
        GameAnalytics.Initialize();
        MonoSingleton<FirebaseManager>.Instance.StartFirebase();

        base.Init();

        // Runs after base.Init, so it checks the loaded Currency. A negative value resets both the
        // stored and the displayed amount to 0.
        if (Currency < 0)
        {
            Currency = 0;
            VisibleCurrencyInstant = 0;
        }
    }

    #region UserExp

    /// <summary>
    /// Adds nothing while the level bar is full. The cap is TotalLevelExp plus the current level's
    /// requirement: with TotalLevelExp 300 and a requirement of 200, UserExp 450 plus 80 would be
    /// 530 and is clamped to 500.
    /// </summary>
    public void AddUserExp(double value)
    {
        var _isLevelUpBarFull =
            MonoSingleton<LevelManager>.Instance.GetLevelBarStatus();
        if (!_isLevelUpBarFull)
        {
            var levelMaxPoint = MonoSingleton<LevelManager>.Instance.TotalLevelExp
                                +
                                MonoSingleton<LevelManager>.Instance.GetRequiredLevelExp(
                                    MonoSingleton<LevelManager>.Instance.CurrentLevel);
            if (UserExp + value > levelMaxPoint)
            {
                UserExp = levelMaxPoint;
            }
            else
            {
                // Both branches go through the UserExp setter, so the value is persisted and
                // OnUserExpUpdate fires.
                UserExp += value;
            }
        }
    }

    #endregion

    #region UnlockedFactories

    private bool isUnlockedFactoriesLoaded;
    private int unlockedFactories;

    /// <summary>
    /// Lazily read with a default of 0 and written through on set, with no update callback.
    /// </summary>
    public int UnlockedFactories
    {
        get
        {
            if (!isUnlockedFactoriesLoaded)
            {
                isUnlockedFactoriesLoaded = true;
                unlockedFactories = PlayerPrefs.GetInt(UnlockedFactoriesKey, 0);
            }

            return unlockedFactories;
        }
        set
        {
            unlockedFactories = value;
            PlayerPrefs.SetInt(UnlockedFactoriesKey, value);
        }
    }

    #endregion
}
