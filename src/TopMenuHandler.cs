/*
 * Keeps the top bar in step with the user's data: currency, collectable currency, experience and
 * level. Currency and collect values count up with a one-second iTween when they rise and jump
 * when they fall. Level-bar events raise the level, report it and enable the level-up button.
 * Start subscribes to IDUserDataManager events and OnDestroy removes those subscriptions; the
 * buttons open the level-up and collect popups.
 */
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using GarnoNo.Haptic;

public class TopMenuHandler : MonoBehaviour
{
    public UnityAction OnLevelUp;

    [SerializeField] Button collectButton;
    [SerializeField] TextMeshProUGUI collectButtonText;
    [SerializeField] TextMeshProUGUI levelText;
    [SerializeField] Button levelUpButton;
    [SerializeField] TextMeshProUGUI currencyValue;
    [SerializeField] LevelBar levelBar;

    [SerializeField] PopupLevelUp levelUpPopupTemplate;
    [SerializeField] PopupCollect collectPopupTemplate;

    RubyFlowHandler rubyFlow;

    double currencyLocalValue;

    double collectCurrencyLocalValue;

    bool lockedBecauseOfTutorial;

    void Start()
    {
        Init();
        OnCurrencyUpdate(IDUserDataManager.Instance.Currency);
        if(MonoSingleton<ABManager>.Instance.FirebaseConfigDetails.IsGather)
        {
            // Collect currency is only shown at start when the IsGather flag is set; later updates
            // still arrive through CollectCurrencyUpdate.
            OnCollectCurrencyUpdate(IDUserDataManager.Instance.CollectCurrency);
        }
        IDUserDataManager.Instance.OnCollectCurrencyUpdate += CollectCurrencyUpdate;
        IDUserDataManager.Instance.OnVisibleCurrencyUpdate += CurrencyUpdate;
        IDUserDataManager.Instance.OnUserExpUpdate += UserExpUpdate;
        levelBar.OnLevelUp += LevelBarOnLevelUp;
        levelBar.OnLevelBarFull += LevelBarOnLevelBarFull;
        rubyFlow = MonoSingleton<GameManager>.Instance.GetRubyFlowHandler();

        // Sets the button from the bar's current state; LevelBarOnLevelBarFull keeps it in step
        // after that.
        levelUpButton.interactable = levelBar.IsLevelBarFull;
    }



    void UserExpUpdate(double value)
    {
        IncreaseLevelValue(value);
    }

    void CurrencyUpdate(double value, bool isInstant)
    {
        // Falls and instant updates jump straight to the new value, while rises animate from the
        // displayed value; for example, 100 to 250 counts up over 1 s. Any running tween is
        // stopped first so that two tweens never write the text at the same time.
        if (isInstant || value <= currencyLocalValue)
        {
            iTween.StopByName(gameObject, "CurrencyUpdate");
            OnCurrencyUpdate(value);
        }
        else
        {
            iTween.StopByName(gameObject, "CurrencyUpdate");
            iTween.ValueTo(gameObject, iTween.Hash
            (
                "name", "CurrencyUpdate",
                "from", currencyLocalValue,
                "to", value,
                "onupdatetarget", gameObject,
                "onupdate", "OnCurrencyUpdate",
                "oncomplete", "OnCurrencyUpdateComplete",
                "time", 1f,
                "easetype", iTween.EaseType.easeOutSine
            ));
        }
    }

    /// <summary>
    /// Also serves as the tween's per-frame callback; negative values show as 0. currencyLocalValue
    /// holds the displayed value that the next tween starts from.
    /// </summary>
    void OnCurrencyUpdate(double value)
    {
        if (value < 0)
            value = 0;

        currencyValue.text = value.AbbrivateNum();
        currencyLocalValue = value;
    }

    void OnCurrencyUpdateComplete()
    {
        // Runs only after an animated rise finishes, not after a jump.
        IDUserDataManager.Instance.SyncCurrency();
    }

    void LevelBarOnLevelUp()
    {
        // The level is raised first so that the text, the event and the leaderboard all get the
        // new level.
        MonoSingleton<LevelManager>.Instance.CurrentLevel++;
        UpdateCurrentLevelText();
        levelBar.Init(false);

        MonoSingleton<EventManager>.Instance.ReportEvent("Levels", MonoSingleton<LevelManager>.Instance.CurrentLevel);

        if (OnLevelUp != null)
        {
            OnLevelUp();
        }

        MonoSingleton<GameCenterManager>.Instance.PostScoreOnLeaderBoard(MonoSingleton<LevelManager>.Instance.CurrentLevel);
    }

    public void UpdateCurrentLevelText()
    {
        levelText.text = $"LEVEL {MonoSingleton<LevelManager>.Instance.CurrentLevel}";
    }

    public void IncreaseLevelValue(double currentExp)
    {
        levelBar.IncreaseValue(currentExp);
    }

    public void OnLevelUpButtonTap()
    {
        RubyHapticManager.Haptic(HapticTypes.LightImpact, false);
        PopupLevelUp popup = Instantiate(levelUpPopupTemplate);
        // The handler is subscribed before the popup is shown; the popup's OnLevelUp drives
        // levelBar.LevelUp and may lead to a review request.
        popup.OnLevelUp += delegate (PopupBase sender, bool canRequestReviewNag)
        {
            levelBar.LevelUp();
            if (canRequestReviewNag)
            {
                MonoSingleton<ReviewNagManager>.Instance.CheckReviewRequest();
            }
        };
        MonoSingleton<PopupManager>.Instance.Show(popup, 0f, false);
        popup.Init();
    }

    public void OnCollectButtonTap()
    {
        // The tutorial is notified even when there is nothing to collect.
        if(TutorialManager.TutorialOnProgress) { TutorialManager.OnFirstCollectButtonPressed(); }
        if(IDUserDataManager.Instance.CollectCurrency <= 0) { return; }
        RubyHapticManager.Haptic(HapticTypes.LightImpact, false);
        PopupCollect popup = Instantiate(collectPopupTemplate);
        MonoSingleton<PopupManager>.Instance.Show(popup, 0f, false);
        popup.Init();
    }


    void LevelBarOnLevelBarFull(bool value)
    {
        if (value)
        {
            levelUpButton.interactable = true;
        }
        else
        {
            levelUpButton.interactable = false;
        }
    }

    public void Init()
    {
        levelText.text = $"LEVEL {MonoSingleton<LevelManager>.Instance.CurrentLevel.ToString()}";
    }

    void OnDestroy()
    {
        if (!IDUserDataManager.Instance)
            return;

        IDUserDataManager.Instance.OnCollectCurrencyUpdate -= CollectCurrencyUpdate;
        IDUserDataManager.Instance.OnUserExpUpdate -= UserExpUpdate;
        IDUserDataManager.Instance.OnVisibleCurrencyUpdate -= CurrencyUpdate;
    }

    void CollectCurrencyUpdate(double value)
    {
        // Handles rises and falls the same way as CurrencyUpdate, but has no instant flag and no
        // sync on completion.
        if(value <= collectCurrencyLocalValue)
        {
            iTween.StopByName(gameObject, "CollectCurrencyUpdate");
            OnCollectCurrencyUpdate(value);
        }
        else
        {
            iTween.StopByName(gameObject, "CollectCurrencyUpdate");
            iTween.ValueTo(gameObject, iTween.Hash
                (
                    "name", "CollectCurrencyUpdate",
                    "from", collectCurrencyLocalValue,
                    "to", value,
                    "onupdatetarget", gameObject,
                    "onupdate", "OnCollectCurrencyUpdate",
                    "time", 1f,
                    "easetype", iTween.EaseType.easeOutSine
                ));
        }
    }

    void OnCollectCurrencyUpdate(double value)
    {
        collectButtonText.text = value.AbbrivateNum(); 
        collectCurrencyLocalValue = value;
        // Values below 1 disable the button even though the text may show a fraction; the tutorial
        // lock only blocks enabling it.
        if(value < 1)
        {
            collectButton.interactable = false;
        }
        else if(!lockedBecauseOfTutorial)
        {
            collectButton.interactable = true;
        }
    }


    public void LockCollectButton(bool locked)
    {
        // Only stores the flag; the button's state changes on the next collect currency update.
        lockedBecauseOfTutorial = locked;
    }
    public bool GetLevelBarStatus()
    {
        return levelBar.IsLevelBarFull;
    }

}
