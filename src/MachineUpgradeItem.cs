/*
 * Market row for one machine upgrade that shows price, level, header and image. It sets an
 * animator State from the upgrade's level, the player's currency and any user-level requirement.
 * The hold controller's callback, OnHoldTap, raises OnUpgrade only when the state is Available at
 * that moment. ReInit plays a flip animation and swaps in new details at its halfway point when
 * the row is visible, or applies them at once when it is hidden. StandOut is a short scale pulse.
 */
using System.Collections;
using System.Collections.Generic;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MachineUpgradeItem : MarketItem
{
    #region Members

    [SerializeField] private Image productImage;
    [SerializeField] private TextMeshProUGUI priceText;
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private TextMeshProUGUI headerText;

    [ReadOnly] [SerializeField] private IdleMachineDetails details;
    [ReadOnly] [SerializeField] private MachineUpgradeState state;

    [SerializeField] private ButtonHoldController buttonHold;
    [SerializeField] private Button upgradeButton;

    /// <summary>
    /// These persist between DetermineState calls, so a blocker, once found, holds until the player
    /// level reaches currentLimit.
    /// </summary>
    private bool isLocked;
    private int currentBlocker;
    private int currentLimit;
    private Coroutine standOutCoroutine;

    #endregion

    #region Properties

    public IdleMachineDetails Details
    {
        get { return details; }
        set { details = value; }
    }

    public Button UpgradeButton
    {
        get { return upgradeButton; }
    }

    #endregion

    #region Unity Methods

    #endregion

    #region Public Methods

    /// <summary>
    /// When the row is hidden and detailsParam is null, nothing happens.
    /// </summary>
    public void ReInit(float delay, IdleMachineDetails detailsParam = null)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ReInitRoutine(delay, detailsParam));
        }
        else if (detailsParam != null)
        {
            Init(detailsParam);
        }
    }

    IEnumerator ReInitRoutine(float delay, IdleMachineDetails detailsParam)
    {
        float timer = 0;
        float animTime = 0.5f;

        yield return new WaitForSeconds(delay);

        // The first half scales to 1.1 and turns 90 degrees about Y with ease-in-back, so the
        // content swap happens while the row is edge-on. The second half reverses this with
        // ease-out-back, and animTime 0.5 gives 0.25 s per half.
        while (timer < animTime / 2f)
        {
            timer += TimeManager.DeltaTime;

            float t = timer / (animTime / 2f);

            float easeT = Ease.EaseInBack(0, 1, t);

            transform.localScale = Vector3.LerpUnclamped(Vector3.one, Vector3.one * 1.1f, easeT);
            transform.rotation = Quaternion.SlerpUnclamped(Quaternion.identity, Quaternion.Euler(0, 90, 0), easeT);

            yield return null;
        }

        timer = 0;

        if (detailsParam != null)
        {
            Init(detailsParam);
        }

        while (timer < animTime / 2f)
        {
            timer += TimeManager.DeltaTime;

            float t = timer / (animTime / 2f);

            float easeT = Ease.EaseOutBack(0, 1, t);

            transform.localScale = Vector3.LerpUnclamped(Vector3.one * 1.1f, Vector3.one, easeT);
            transform.rotation = Quaternion.SlerpUnclamped(Quaternion.Euler(0, 90, 0), Quaternion.identity, easeT);

            yield return null;
        }
    }

    public void Init(IdleMachineDetails detailsParam)
    {
        Details = detailsParam;
        UpdateUI();

        buttonHold.OnHoldTap = OnHoldTap;
    }

    public override void UpdateUI()
    {
        priceText.text = Details.GetCurrentPrice().AbbrivateNum();
        productImage.sprite = Details.Setup.Image;
        // CurrentLevel is zero-based, so level 0 displays as "L 1".
        levelText.text = "L " + (Details.CurrentLevel + 1);
        headerText.text = Details.Setup.Header;
        // For these three keys, level 0 shows a hire label instead of the setup header.
        switch (Details.Setup.SaveKey)
        {
            case "PressSpeedUpgradeFactory1Key":
            case "PressSpeedUpgradeFactory2Key":
            case "PressSpeedUpgradeFactory3Key":
                if (Details.CurrentLevel == 0)
                    headerText.text = "Hire Manager";
                break;
        }

        UpdateState();
    }

    public override void UpdateState()
    {
        state = DetermineState();
        animator.SetInteger("State", (int) state);
    }


    public MachineUpgradeState DetermineState()
    {
        if (Details.Setup.BlockUpgradeDetails != null && Details.Setup.BlockUpgradeDetails.Count > 0 && !isLocked)
        {
            for (int i = 0; i < Details.Setup.BlockUpgradeDetails.Count; i++)
            {
                // Example: a blocker with BlockObjectLevel 10 and RequiredUserLevel 5 locks a
                // machine at CurrentLevel 9 until LevelManager reports level 5 or higher.
                if (Details.CurrentLevel + 1 == Details.Setup.BlockUpgradeDetails[i].BlockObjectLevel)
                {
                    isLocked = true;
                    currentBlocker = Details.Setup.BlockUpgradeDetails[i].BlockObjectLevel;
                    currentLimit = Details.Setup.BlockUpgradeDetails[i].RequiredUserLevel;
                    break;
                }
            }
        }

        // Without user data the currency cannot be compared, so the state falls back to
        // NotEnoughCurrency.
        if (IDUserDataManager.Instance == null)
            return MachineUpgradeState.NotEnoughCurrency;
        MachineUpgradeState state;

        bool canBuy = IDUserDataManager.Instance.Currency >= Details.GetCurrentPrice();

        // With MaxLevel 10 the levels run from 0 to 9, and at level 9 the upgrade is Completed and
        // the price text is replaced.
        if (Details.CurrentLevel >= Details.Setup.MaxLevel - 1)
        {
            state = MachineUpgradeState.Completed;

            priceText.text = "COMPLETED";
        }
        else if (canBuy)
        {
            state = MachineUpgradeState.Available;
        }
        else
        {
            state = MachineUpgradeState.NotEnoughCurrency;
        }

        // Checked last so that UpgradeBlocked overrides every other state. Once the requirement is
        // met, the lock clears and the computed state stands.
        if (isLocked)
        {
            if (LevelManager.Instance.CurrentLevel >= currentLimit)
            {
                isLocked = false;
                currentBlocker = 0;
                currentLimit = 0;
            }
            else
            {
                state = MachineUpgradeState.UpgradeBlocked;
                priceText.text = string.Format("REQUIRED LEVEL " + currentLimit);
            }
        }

        return state;
    }

    /// <summary>
    /// The tutorial hook, flash, sound and review check run on every tap. OnUpgrade fires only when
    /// the state, re-evaluated now, is Available.
    /// </summary>
    private void OnHoldTap(bool isFirstTap)
    {
        if (TutorialManager.CurrentTutorialStep == TutorialStep.HireOperator)
        {
            TutorialManager.OnFirstUpgradeMade();
        }

        FlashBackground();
        SoundManager.PlaySound(AudioTypes.MachineUpgrade);
        MonoSingleton<ReviewNagManager>.Instance.CheckReviewRequest();

        if (OnUpgrade != null && DetermineState() == MachineUpgradeState.Available)
        {
            OnUpgrade.Invoke(this);
        }
    }

    public override void Init()
    {
    }

    public override void CleanUp()
    {
    }

    public void StandOut()
    {
        // Stopping the previous pulse first keeps overlapping calls from fighting over localScale.
        if (standOutCoroutine != null)
            StopCoroutine(standOutCoroutine);
        standOutCoroutine = StartCoroutine(StandOutRoutine());
    }

    IEnumerator StandOutRoutine()
    {
        float timer = 0;
        float animTime = 0.25f;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;

            // PingPong over half of animTime makes t rise from 0 to 1 in 0.125 s and fall back,
            // giving one pulse up to 1.1 scale. The scale is then snapped to exactly 1 afterwards.
            float pingPong = Mathf.PingPong(timer, animTime * 0.5f);
            float t = pingPong / (animTime * 0.5f);
            float easeT = Ease.EaseInOutSine(0, 1, t);
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.1f, easeT);


            yield return null;
        }

        transform.localScale = Vector3.one;
    }

    #endregion

    /// <summary>
    /// The next UpdateUI overwrites this text with the price.
    /// </summary>
    public void SetTextAsFREE()
    {
        priceText.text = "FREE";
    }
}
