/*
 * Runs the first-session tutorial as a chain of coroutines, one per TutorialStep. Each routine
 * waits on flags or counters, shows its TutorialScreen, then saves the next step to PlayerPrefs
 * and starts the next routine. Because the step is persisted, Start resumes a returning player at
 * the saved step after DisableProhibitedButtonsAndMachine hides or locks the features introduced
 * by steps not yet reached. Other game code reports progress through the static hooks, which set
 * fields on the singleton instance that the waiting loops poll each frame. Reaching Finished ends
 * the chain and makes TutorialOnProgress false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : GarnoNo.MonoSingleton<TutorialManager>
{
    /// <summary>
    /// PlayerPrefs keys; renaming either makes existing saves read as missing, so reads fall back
    /// to their defaults.
    /// </summary>
    private static readonly string tutorialStepKey = "IdleDestruction.TutorialStep";
    private static readonly string userNeedsTutorialKey = "IdleDestruction.UserNeedsTutorial";
    /// <summary>
    /// True for every step but Finished, including the default Welcome that a fresh install reads
    /// before anything is saved.
    /// </summary>
    public static bool TutorialOnProgress
    {
        get
        {
            return CurrentTutorialStep != TutorialStep.Finished;
        }        
    }
    public static TutorialStep CurrentTutorialStep
    {
        get
        {
            // A missing key reads as Welcome, so a new install starts at the first step; the
            // stored int is cast straight back, so renumbering TutorialStep would resume saved
            // players at a different step.
            return (TutorialStep)PlayerPrefs.GetInt(tutorialStepKey, (int)TutorialStep.Welcome);
        }
        private set
        {
            PlayerPrefs.SetInt(tutorialStepKey, (int)value);
        }
    }
    private bool userNeedsTutorial
    {
        get
        {
            // A missing key reads as 0, which gives false.
            return PlayerPrefs.GetInt(userNeedsTutorialKey) == 1 ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt(userNeedsTutorialKey, value ? 1 : 0);
        }
    }

    [SerializeField] private GameObject operatorIcon;
    [SerializeField] private GameObject bonusButton;
    [SerializeField] private GameObject floorIndicators;
    [SerializeField] private GameObject zoomOutButton;
    [SerializeField] private GameObject settingsButton;
    [SerializeField] private Button collectButton;
    [SerializeField] private Button productsTabButton;
    [SerializeField] private Button operatorsTabButton;
    [SerializeField] private Button frenzyTabButton;
    [SerializeField] private NotificationPanelHandler upperFloorTutorialVisual;
    [SerializeField] private TopMenuHandler topMenu;
    [SerializeField] private BonusManager bonusManager;
    [SerializeField] private MachineMoving machine;
    [SerializeField] private Transform productsContainer;
    [SerializeField] private MachineUpgradeMarket machineMarket;
    [SerializeField] private BoosterMarketHandler boosterMarket;
    [SerializeField] private Factory firstFloorFactory;

    [SerializeField] private GameObject raycastBlocker;
    [SerializeField] private GameObject continueButton;
    [SerializeField] private TutorialScreen welcomeScreen;
    [SerializeField] private TutorialScreen unlockItemScreen;
    [SerializeField] private TutorialScreen crushItemScreen;
    [SerializeField] private TutorialScreen collectScreen;
    [SerializeField] private TutorialScreen hireOperatorScreen;
    [SerializeField] private TutorialScreen frenzyScreen;
    [SerializeField] private TutorialScreen upperFloorsScreen;


    /// <summary>
    /// Delays in seconds, used with WaitForSeconds, which counts scaled time and so follows
    /// Time.timeScale.
    /// </summary>
    private float welcomeWait = 2;
    private float unlockItemWait = 1.5f;
    private float crushItemWait = 2;
    private float frenzyWait = 10f;
    private float waitAfterFrenzy = 20f;
    private float readyWait = 1f;

    /// <summary>
    /// World-space x that the first product must reach, moving up from below, before the crush
    /// prompt appears.
    /// </summary>
    private float crushLineX = -1f;

    private int currentFloor = -1;

    /// <summary>
    /// Raised by IncrementCrushedCount; reset in Start and again in HireOperatorRoutine, so each
    /// step counts its own crushes.
    /// </summary>
    private int crushedItemCount;
    /// <summary>
    /// One-shot flags set by the public hooks and polled by the routines; none are persisted, so
    /// after a restart the resumed step waits for its event again.
    /// </summary>
    private bool continuePressed;
    private bool itemUnlocked;
    private bool firstPressHappened;
    private bool firstCollectButtonPressed;
    private bool firstCollectCompleted;
    private bool firstUpgradeMade;
    private bool firstUpperFloorViewed;

    /// <summary>
    /// Where the collect button sat before BringCollectBtnFront reparented it, so
    /// SendCollectBtnBack can put it back in the same place.
    /// </summary>
    private int collectBtnInitialSiblingIndex;
    private Transform collectBtnInitialParent;    

    void Start()
    {
        // The flag is persisted, so a new user who quits midway keeps needing the tutorial on
        // later launches.
        if(IDUserDataManager.Instance.IsNewUser)
        {
            userNeedsTutorial = true;
        }

        // Once the saved step is Finished the flag is cleared, so it stays set only while a step
        // remains.
        if(!TutorialOnProgress)
        {
            userNeedsTutorial = false;
        }

        crushedItemCount = 0;

        if (userNeedsTutorial)
        {
            StartTutorial();
        }
    }

    /// <summary>
    /// Start calls this only when a step other than Finished is saved, so Finished needs no case.
    /// </summary>
    private void StartTutorial()
    {
        DisableProhibitedButtonsAndMachine();

        continueButton.SetActive(false);

        switch (CurrentTutorialStep)
        {
            case TutorialStep.Welcome:
                StartCoroutine(WelcomeRoutine());
                break;
            case TutorialStep.UnlockItem:
                StartCoroutine(UnlockItemRoutine());
                break;
            case TutorialStep.CrushItem:
                StartCoroutine(CrushItemRoutine());
                break;
            case TutorialStep.CollectMoney:
                StartCoroutine(CollectMoneyRoutine());
                break;
            case TutorialStep.HireOperator:
                StartCoroutine(HireOperatorRoutine());
                break;
            case TutorialStep.Frenzy:
                StartCoroutine(FrenzyRoutine());
                break;
            case TutorialStep.UpperFloors:
                StartCoroutine(UpperFloorsRoutine());
                break;

        }
    }

    /// <summary>
    /// The &lt;= checks rely on TutorialStep values rising from Welcome to UpperFloors, so a
    /// feature stays locked at every step up to the one that introduces it. For example, at
    /// CollectMoney the blocker and machine lock are skipped, but collect, operators, frenzy and
    /// floor flicking stay locked. Bonus and settings are hidden at any unfinished step and return
    /// only at the end of UpperFloorsRoutine.
    /// </summary>
    private void DisableProhibitedButtonsAndMachine()
    {
        if(TutorialOnProgress)
        {
            bonusButton.SetActive(false);
            settingsButton.SetActive(false);

            if (CurrentTutorialStep <= TutorialStep.CrushItem)
            {
                raycastBlocker.SetActive(true);
                machine.LockedBecauseOfTutorial = true;
            }
            if (CurrentTutorialStep <= TutorialStep.CollectMoney)
            {
                topMenu.LockCollectButton(true);
                collectButton.interactable = false;
            }
            if(CurrentTutorialStep <= TutorialStep.HireOperator)
            {
                operatorIcon.SetActive(false);
                operatorsTabButton.gameObject.SetActive(false);
            }
            if(CurrentTutorialStep <= TutorialStep.Frenzy)
            {
                frenzyTabButton.gameObject.SetActive(false);
                GarnoNo.MonoSingleton<AdsManager>.Instance.LockedDuringTutorial = true;
            }
            if (CurrentTutorialStep <= TutorialStep.UpperFloors)
            {
                GarnoNo.MonoSingleton<FactoryManager>.Instance.LockFlick(true);
                floorIndicators.SetActive(false);
                zoomOutButton.SetActive(false);
            }
        }        
    }

    /// <summary>
    /// Waits for the screen's returned entrance time before showing continueButton, then polls
    /// until ContinueToNextStep sets continuePressed.
    /// </summary>
    private IEnumerator WelcomeRoutine()
    {       
        yield return new WaitForSeconds(welcomeWait);      
        
        float appearTime = welcomeScreen.Show(true);

        yield return new WaitForSeconds(appearTime);

        continueButton.SetActive(true);

        while (!continuePressed)
        {
            yield return null;
        }

        continuePressed = false;
        continueButton.SetActive(false);

        welcomeScreen.Hide();

        // The next step is saved before its routine starts, so a restart from here resumes at
        // UnlockItem.
        CurrentTutorialStep = TutorialStep.UnlockItem;
        StartCoroutine(UnlockItemRoutine());       
    }

    private IEnumerator UnlockItemRoutine()
    {
        yield return new WaitForSeconds(unlockItemWait);

        float appearTime = unlockItemScreen.Show(true);

        yield return new WaitForSeconds(appearTime);

        // Lifts the blocker so the player can tap the item to unlock; it goes back up once
        // OnFirstItemUnlocked fires.
        raycastBlocker.SetActive(false);

        while (!itemUnlocked)
        {
            yield return null;
        }

        raycastBlocker.SetActive(true);

        unlockItemScreen.Hide();

        CurrentTutorialStep = TutorialStep.CrushItem;
        StartCoroutine(CrushItemRoutine());
    }

    private IEnumerator CrushItemRoutine()
    {

        yield return new WaitForSeconds(crushItemWait);

        // Waits until a product exists, then follows only the first child, reading its position
        // each frame until it reaches crushLineX.
        while (productsContainer.childCount == 0)
        {
            yield return null;
        }

        Transform firstProduct = productsContainer.GetChild(0);

        while (firstProduct.transform.position.x < crushLineX)
        {
            yield return null;
        }

        float appearTime = crushItemScreen.Show(false);

        yield return new WaitForSeconds(appearTime);

        // Freezes gameplay so the product holds still until the first press. The poll below yields
        // null, which keeps running at scale 0, whereas WaitForSeconds would stall. The screen's
        // tweens ignore timeScale, so they still animate.
        Time.timeScale = 0;
        raycastBlocker.SetActive(false);
        machine.LockedBecauseOfTutorial = false;

        while(!firstPressHappened)
        {
            yield return null;
        }
        Time.timeScale = 1;
        
        crushItemScreen.Hide();

        CurrentTutorialStep = TutorialStep.CollectMoney;
        StartCoroutine(CollectMoneyRoutine());
    }

    private IEnumerator CollectMoneyRoutine()
    {
        // Six crushes counted since Start; a resumed session counts from zero again.
        while(crushedItemCount < 6)
        {
            yield return null;
        }

        float appearTime = collectScreen.Show(true);
        raycastBlocker.SetActive(true);
        yield return new WaitForSeconds(appearTime);

        // The blocker is already up, so the collect button is moved into the collect screen where
        // it draws last, above the screen's contents.
        BringCollectBtnFront();
        collectButton.interactable = true;
        topMenu.LockCollectButton(false);

        while (!firstCollectButtonPressed)
        {
            yield return null;
        }

        collectScreen.Hide();
        raycastBlocker.SetActive(false);

        // The button is returned as soon as it is pressed, but the step advances only once
        // OnFirstCollectCompleted fires.
        SendCollectBtnBack();

        while (!firstCollectCompleted)
        {
            yield return null;
        }

        CurrentTutorialStep = TutorialStep.HireOperator;
        StartCoroutine(HireOperatorRoutine());
    }

    private IEnumerator HireOperatorRoutine()
    {
        yield return null;

        // Counts crushes afresh, so five more are needed after this step begins.
        crushedItemCount = 0;

        while (crushedItemCount < 5)
        {
            yield return null;
        }


        // Holds off while any popup is open before switching tabs and showing the prompt.
        while(GarnoNo.MonoSingleton<GarnoNo.Popup.PopupManager>.Instance.HasActivePopup())
        {
            yield return null;
        }

        operatorsTabButton.gameObject.SetActive(true);
        operatorsTabButton.onClick.Invoke();
        productsTabButton.interactable = false;
        hireOperatorScreen.Show(true);

        // Adds exactly the price of the first MachineSpeed upgrade to both Currency and
        // VisibleCurrency. For example, a price of 100 raises both balances by 100, which matches
        // the button labelled free below.
        double upgradeCost = GarnoNo.MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, 0).GetCurrentPrice();

        IDUserDataManager.Instance.Currency += upgradeCost;
        IDUserDataManager.Instance.VisibleCurrency += upgradeCost;

        List<MachineUpgradeItem> upgradeButtons = machineMarket.machineUpgradeButtons;

        // Every upgrade button is forced to look unaffordable and disabled, then index 0 alone is
        // re-enabled; the list must hold at least one entry.
        foreach(MachineUpgradeItem upgradeButton in upgradeButtons)
        {
            upgradeButton.GetComponent<Animator>().SetInteger("State", (int)MachineUpgradeState.NotEnoughCurrency);
            upgradeButton.UpgradeButton.interactable = false;
        }

        upgradeButtons[0].GetComponent<Animator>().SetInteger("State", (int)MachineUpgradeState.Available);
        upgradeButtons[0].UpgradeButton.interactable = true;
        upgradeButtons[0].SetTextAsFREE();

        while (!firstUpgradeMade)
        {
            yield return null;
        }

        hireOperatorScreen.Hide();

        productsTabButton.interactable = true;

        operatorIcon.SetActive(true);

        CurrentTutorialStep = TutorialStep.Frenzy;
        StartCoroutine(FrenzyRoutine());
    }

    private IEnumerator FrenzyRoutine()
    {
        yield return new WaitForSeconds(frenzyWait);

        while (GarnoNo.MonoSingleton<GarnoNo.Popup.PopupManager>.Instance.HasActivePopup())
        {
            yield return null;
        }

        frenzyTabButton.gameObject.SetActive(true);
        frenzyTabButton.onClick.Invoke();
        productsTabButton.interactable = false;
        operatorsTabButton.interactable = false;

        List<BoosterItem> boosterButtons;

        // The booster list can still be empty right after the tab opens, so this waits at least
        // one frame and keeps looping until it has entries.
        do
        {
            yield return null;
            boosterButtons = boosterMarket.boosterButtons;
            Debug.Log("BOOSTER BUTTONS ARE DELAYED");
        } 
        while (boosterButtons.Count == 0);

        // All boosters are forced Inactive with state changes locked, then only the first is set
        // Ready and unlocked, so it is the only one the player can start.
        foreach (BoosterItem boosterButton in boosterButtons)
        {
            boosterButton.GetComponent<Animator>().SetInteger("State", (int)BoosterState.Inactive);
            boosterButton.ActiveBoosterButton.interactable = false;
            boosterButton.ReadyBoosterButton.interactable = false;
            boosterButton.LockStateChange(true);
        }

        boosterButtons[0].GetComponent<Animator>().SetInteger("State", (int)BoosterState.Ready);
        boosterButtons[0].ActiveBoosterButton.interactable = true;
        boosterButtons[0].ReadyBoosterButton.interactable = true;
        boosterButtons[0].LockStateChange(false);


        frenzyScreen.Show(true);

        // Advances once MarketManager reports ManagerFrenzy active, however it was started.
        while(!GarnoNo.MonoSingleton<MarketManager>.Instance.IsBoosterActive(BoosterType.ManagerFrenzy))
        {
            yield return null;
        }

        // Ends the ad lock that DisableProhibitedButtonsAndMachine sets for steps up to Frenzy.
        GarnoNo.MonoSingleton<AdsManager>.Instance.LockedDuringTutorial = false;

        frenzyScreen.Hide();

        productsTabButton.interactable = true;
        operatorsTabButton.interactable = true;

        // Unlocks every booster and calls RefreshUI so each shows its own state instead of the
        // forced Inactive.
        foreach (BoosterItem boosterButton in boosterButtons)
        {          
            boosterButton.ActiveBoosterButton.interactable = true;
            boosterButton.ReadyBoosterButton.interactable = true;
            boosterButton.LockStateChange(false);
            boosterButton.RefreshUI();
        }

        CurrentTutorialStep = TutorialStep.UpperFloors;
        StartCoroutine(UpperFloorsRoutine());
    }

    private IEnumerator UpperFloorsRoutine()
    {
        // Waits for the frenzy to end, then waitAfterFrenzy seconds; on a resumed session with no
        // active frenzy the loop passes at once.
        while (GarnoNo.MonoSingleton<MarketManager>.Instance.IsBoosterActive(BoosterType.ManagerFrenzy))
        {
            yield return null;
        }

        yield return new WaitForSeconds(waitAfterFrenzy);

        // Collect is locked again while the floors prompt is shown and unlocked together with the
        // other features at the end.
        topMenu.LockCollectButton(true);
        collectButton.interactable = false;

        while(GarnoNo.MonoSingleton<GarnoNo.Popup.PopupManager>.Instance.HasActivePopup())
        {
            yield return null;
        }

        yield return new WaitForSeconds(1);

        upperFloorsScreen.Show(false);

        upperFloorTutorialVisual.Appear();

        // Any floor change sets firstUpperFloorViewed through OnFloorChange; the handler is
        // removed once that happens, so later changes no longer reach it.
        GarnoNo.MonoSingleton<FactoryManager>.Instance.LockFlick(false);
        GarnoNo.MonoSingleton<FactoryManager>.Instance.OnFloorChange += OnFloorChange;

        while (!firstUpperFloorViewed)
        {
            yield return null;
        }

        GarnoNo.MonoSingleton<FactoryManager>.Instance.OnFloorChange -= OnFloorChange;

        upperFloorsScreen.Hide();
        upperFloorTutorialVisual.Disappear();

        topMenu.LockCollectButton(false);
        collectButton.interactable = true;
        floorIndicators.SetActive(true);
        zoomOutButton.SetActive(true);
        // Resets the bonus wait time before showing the button again.
        ReEnableBonusButton();
        settingsButton.SetActive(true);

        // Finished makes TutorialOnProgress false, and Start then clears userNeedsTutorial on the
        // next launch.
        CurrentTutorialStep = TutorialStep.Finished;
    }

    private void ReEnableBonusButton()
    {
        bonusManager.ResetWaitTime();
        bonusButton.SetActive(true);
    }

    /// <summary>
    /// Parent and sibling index are saved before reparenting; SetAsLastSibling makes the button
    /// draw after the screen's other children.
    /// </summary>
    private void BringCollectBtnFront()
    {
        collectBtnInitialParent = collectButton.transform.parent;
        collectBtnInitialSiblingIndex = collectButton.transform.GetSiblingIndex();
        collectButton.transform.SetParent(collectScreen.transform);
        collectButton.transform.SetAsLastSibling();
    }

    private void SendCollectBtnBack()
    {
        collectButton.transform.SetParent(collectBtnInitialParent);
        collectButton.transform.SetSiblingIndex(collectBtnInitialSiblingIndex);
    }

    /// <summary>
    /// Only WelcomeRoutine reads continuePressed, and it clears the flag after use.
    /// </summary>
    public void ContinueToNextStep()
    {
        continuePressed = true;
    }

    /// <summary>
    /// Static hooks for other game code: each sets a field on the singleton that a routine polls. A
    /// hook called before its routine starts waiting still counts, because the field stays set.
    /// </summary>
    public static void OnFirstItemUnlocked()
    {
        GarnoNo.MonoSingleton<TutorialManager>.Instance.itemUnlocked = true;
    }

    public static void OnFirstPressTapped()
    {
        GarnoNo.MonoSingleton<TutorialManager>.Instance.firstPressHappened = true;
    }

    public static void OnFirstCollectButtonPressed()
    {
        GarnoNo.MonoSingleton<TutorialManager>.Instance.firstCollectButtonPressed = true;
    }

    public static void OnFirstCollectCompleted()
    {
        GarnoNo.MonoSingleton<TutorialManager>.Instance.firstCollectCompleted = true;
    }

    public static void OnFirstUpgradeMade()
    {
        GarnoNo.MonoSingleton<TutorialManager>.Instance.firstUpgradeMade = true;
    }

    /// <summary>
    /// Subscribed only during UpperFloorsRoutine; a change to any floor number counts as viewing an
    /// upper floor.
    /// </summary>
    public void OnFloorChange(int floorNumber)
    {
        currentFloor = floorNumber;        

        firstUpperFloorViewed = true;
    }

    /// <summary>
    /// Increments on every call, whether or not a routine is currently counting.
    /// </summary>
    public static void IncrementCrushedCount()
    {
        GarnoNo.MonoSingleton<TutorialManager>.Instance.crushedItemCount++;
    }
}
