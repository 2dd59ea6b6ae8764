/*
 * Holds the player's level and experience progress and persists it in PlayerPrefs. Init loads the
 * level (default 1) and the two experience totals, and each property setter writes changes back.
 * CurrExp is progress within the current level, and TotalLevelExp is the experience banked by
 * completed levels. GetRequiredLevelExp derives a level's requirement from Settings.
 * GetLevelUpBonus derives the money reward from a fixed exponential. OnLevelUp and
 * GetLevelBarStatus forward to the top menu handler.
 */
using System;
using System.Globalization;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

public class LevelManager : MonoSingleton<LevelManager>
{
    [SerializeField] private TopMenuHandler topMenuHandler;

    #region Constants

    protected static readonly string LevelKey = "UserLevel";
    protected static readonly string CurrExpKey = "CurrExp";
    protected static readonly string TotalLevelExpKey = "TotalLevelExp";

    #endregion

    #region Variables

    #region LevelSettings

    public LevelSettings Settings;

    #endregion

    #region Exp Related

    private double levelupMoney;
    #endregion

    #endregion

    private float levelBonusMultiplier = 1.4f;
    private float levelBonusBase = 850;
    private int currentLevel;
    private double currExp;
    private double totalLevelExp;

    #region Properties

    public UnityAction OnLevelUp
    {
        get => topMenuHandler.OnLevelUp;
        set => topMenuHandler.OnLevelUp = value;
    }

    public int CurrentLevel
    {
        get => currentLevel;
        set
        {
            currentLevel = value;
            PlayerPrefs.SetInt(LevelKey, currentLevel);
        }
    }

    public double CurrExp
    {
        get => currExp;
        set
        {
            currExp = value;
            PlayerPrefs.SetString(CurrExpKey, currExp.ToString(CultureInfo.InvariantCulture));
        }
    }

    public double TotalLevelExp
    {
        get => totalLevelExp;
        set
        {
            totalLevelExp = value;
            PlayerPrefs.SetString(TotalLevelExpKey, totalLevelExp.ToString(CultureInfo.InvariantCulture));
        }
    }

    #endregion

    #region Unity Methods

    void Awake()
    {
    }
    #endregion

    public override void Init()
    {
        base.Init();
        currentLevel = PlayerPrefs.GetInt(LevelKey, 1);

        #region Exp Inits

        // The "NA" default detects whether a string value exists under the key. If none does, the
        // value is read as a float under the same key; otherwise it is parsed as an
        // invariant-culture string.
        var _exp = PlayerPrefs.GetString(CurrExpKey, "NA");
        if (_exp == "NA")
        {
            currExp = Convert.ToDouble(PlayerPrefs.GetFloat(CurrExpKey, 0));
        }
        else
        {
            currExp = Convert.ToDouble(PlayerPrefs.GetString(CurrExpKey, "0"), CultureInfo.InvariantCulture);
        }

        _exp = PlayerPrefs.GetString(TotalLevelExpKey, "NA");
        if (_exp == "NA")
        {
            totalLevelExp = Convert.ToDouble(PlayerPrefs.GetFloat(TotalLevelExpKey, 0));
        }
        else
        {
            totalLevelExp = Convert.ToDouble(PlayerPrefs.GetString(TotalLevelExpKey, "0"), CultureInfo.InvariantCulture);
        }
        #endregion
    }

    /// <summary>
    /// Settings is read through the singleton rather than through this instance.
    /// </summary>
    public double GetRequiredLevelExp(int level)
    {
        return FormulaHelper.CalculateValue(
                MonoSingleton<LevelManager>.Instance.Settings.LevelBaseExp,
                MonoSingleton<LevelManager>.Instance.Settings.LevelExpMultiplier,
                level);
    }

    public bool GetLevelBarStatus()
    {
        return topMenuHandler.GetLevelBarStatus();
    }

    public double GetLevelUpBonus()
    {
        // The bonus is 850 × 1.4^(level−1): level 1 gives 850, and level 3 gives 850 × 1.96 =
        // 1666.
        levelupMoney = levelBonusBase * Math.Pow(levelBonusMultiplier, CurrentLevel - 1);
        return levelupMoney;
    }
}
