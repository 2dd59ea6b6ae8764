/*
 * Runs one market card for an idle product: it shows power, price, level and sprite, works out a
 * display state for the animator, and turns hold taps into upgrade or purchase events. ReInit and
 * Appear turn the card edge-on and back around a call to Init, or hide it through RemoveSelf when
 * given no details. Init subscribes once to level-ups, which re-run UpdateUI until CleanUp. A tap
 * records the current sprite stage, fires its event, then re-runs UpdateUI with isUpgrading set,
 * so reaching a new stage opens the evolve popup, whose closing clears isEvolving.
 */
using GarnoNo;
using GarnoNo.Economy;
using GarnoNo.Popup;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProductItem : MarketItem
{
    [SerializeField]
    private Image productImage;
    [SerializeField]
    private Image productEvolveImage;
    [SerializeField]
    private Image productEvolveImage2;
    [SerializeField]
    private Image evolveFlash;
    [SerializeField]
    private Image evolveFlash2;
    [SerializeField]
    private TextMeshProUGUI priceText;
    [SerializeField]
    private TextMeshProUGUI levelText;
    [SerializeField]
    private TextMeshProUGUI valueText;
    [SerializeField]
    private ButtonHoldController buttonHold;
    [SerializeField]
    private ProductProgressionController progressionController;
    [ReadOnly, SerializeField]
    private IdleProductDetails details;
    [ReadOnly, SerializeField]
    private ProductMarketState state;

    /// <summary>
    /// isLocked tracks the block entry for the next level: currentBlocker is that level and
    /// currentLimit the user level that lifts it; both are 0 when nothing blocks.
    /// </summary>
    private bool isLocked;
    private int currentBlocker;
    private int currentLimit;
    /// <summary>
    /// Set on the first Init so repeated Init calls add the level-up handler only once.
    /// </summary>
    private bool isListeningLevelUp;
    /// <summary>
    /// True only during the UpdateUI call inside OnHoldTap, so only a tap can open the evolve
    /// popup.
    /// </summary>
    private bool isUpgrading;
    /// <summary>
    /// Stage index and its first image captured just before a tap's event, compared with the new
    /// stage in UpdateUI.
    /// </summary>
    private int previousMultiplierIndex;
    private Sprite previousMarketSprite;
    /// <summary>
    /// While set, a tap only plays its sound and changes nothing.
    /// </summary>
    private bool isEvolving;

    [SerializeField]
    private PopupProductEvolve evolvePopup;

    public IdleProductDetails Details
    {
        get { return details; }
        set { details = value; }
    }
    public bool IsActive { get; private set; }
    
    /// <summary>
    /// Animates only when the card is active in the hierarchy and isInstant is false; otherwise it
    /// applies at once: null details hide the card, anything else clears the progression, resets
    /// the pose and runs Init.
    /// </summary>
    public void ReInit(float delay, bool isInstant, IdleProductDetails detailsParam = null)
    {
        if (gameObject.activeInHierarchy && isInstant == false)
        {
            StartCoroutine(ReInitRoutine(delay, detailsParam));
        }
        else
        {
            if (detailsParam == null)
            {                
                RemoveSelf();
                return;
            }

            progressionController.Clear();
            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.identity;
            Init(detailsParam);
        }
    }

    /// <summary>
    /// After the delay the card spends 0.25 s growing to 1.1 and turning 90 degrees about Y until
    /// it is edge-on, then the content changes and it spends another 0.25 s turning back; unclamped
    /// lerps keep any overshoot of the back easings.
    /// </summary>
    private IEnumerator ReInitRoutine(float delay, IdleProductDetails detailsParam)
    {
        float timer = 0f;
        float animTime = .5f;

        yield return new WaitForSeconds(delay);

        while (timer < animTime / 2f)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / (animTime / 2f);
            float easeT = Ease.EaseInBack(0f, 1f, t);
            transform.localScale = Vector3.LerpUnclamped(Vector3.one, Vector3.one * 1.1f, easeT);
            transform.rotation = Quaternion.SlerpUnclamped(Quaternion.identity, Quaternion.Euler(0f, 90f, 0f), easeT);
            yield return null;
        }

        // Cleared while the card is edge-on, so the content change is not seen.
        progressionController.Clear();
        timer = 0f;

        if (detailsParam != null)
        {
            Init(detailsParam);
            while (timer < animTime / 2f)
            {
                timer += TimeManager.DeltaTime;
                float t = timer / (animTime / 2f);
                float easeT = Ease.EaseOutBack(0f, 1f, t);
                transform.localScale = Vector3.LerpUnclamped(Vector3.one * 1.1f, Vector3.one, easeT);
                transform.rotation = Quaternion.SlerpUnclamped(Quaternion.Euler(0f, 90f, 0f), Quaternion.identity, easeT);
                yield return null;
            }

            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.identity;
        }
        else
        {            
            // With no new details the card stays edge-on and, half a second later, RemoveSelf
            // marks it inactive in the same pose.
            transform.localScale = Vector3.one * 1.1f;            
            transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            yield return new WaitForSeconds(.5f);
            RemoveSelf();
        }
    }
    /// <summary>
    /// Unlike ReInit, the animated path also needs non-null details; null always hides the card at
    /// once.
    /// </summary>
    public void Appear(float delay, bool isInstant, IdleProductDetails detailsParam)
    {
        if (gameObject.activeInHierarchy && isInstant == false && detailsParam != null)
        {
            StartCoroutine(AppearRoutine(delay, detailsParam));
        }
        else
        {
            if (detailsParam == null)
            {
                RemoveSelf();
                return;
            }
            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.identity;
            Init(detailsParam);
        }
    }

    /// <summary>
    /// Hides the card by leaving it edge-on at scale 1.1; the GameObject stays active and only
    /// IsActive is cleared.
    /// </summary>
    private void RemoveSelf()
    {        
        transform.localScale = Vector3.one * 1.1f;
        transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        IsActive = false;
    }

    /// <summary>
    /// Starts edge-on and waits half the animation plus the delay, e.g. 0.25 + 0.1 = 0.35 s for a
    /// 0.1 s delay, then runs Init and turns face-on over 0.25 s.
    /// </summary>
    private IEnumerator AppearRoutine(float delay, IdleProductDetails detailsParam)
    {
        float timer = 0f;
        float animTime = .5f;
        transform.localScale = Vector3.one * 1.1f;
        transform.rotation = Quaternion.Euler(0f, 90f, 0f);

        yield return new WaitForSeconds((animTime / 2f) + delay);

        if (detailsParam != null)
        {
            Init(detailsParam);
        }
        while (timer < animTime / 2f)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / (animTime / 2f);
            float easeT = Ease.EaseOutBack(0f, 1f, t);
            transform.localScale = Vector3.LerpUnclamped(Vector3.one * 1.1f, Vector3.one, easeT);
            transform.rotation = Quaternion.SlerpUnclamped(Quaternion.Euler(0f, 90f, 0f), Quaternion.identity, easeT);
            yield return null;
        }

        transform.localScale = Vector3.one;
        transform.rotation = Quaternion.identity;
    }

    public void Init(IdleProductDetails detailsParam)
    {
        if (isListeningLevelUp == false)
        {
            isListeningLevelUp = true;
            MonoSingleton<LevelManager>.Instance.OnLevelUp += UpdateUI;
        }

        IsActive = true;
        Details = detailsParam;        

        // A product with no power multiplier levels has its progression bar turned off before
        // Setup.
        if (Details.Setup.PowerMultiplierLevels.Count == 0)
        {
            progressionController.TurnOff();
        }

        progressionController.Setup(detailsParam);
        DetermineLockState();
        UpdateUI();

        // Assigns rather than adds, so the hold control keeps only this handler however often Init
        // runs.
        buttonHold.OnHoldTap = OnHoldTap;
    }

    private void DetermineLockState()
    {
        // A non-zero CustomFactoryNumber disables level blocking entirely.
        if (MonoSingleton<ABManager>.Instance.CustomFactoryNumber != 0)
        {
            isLocked = false;
            currentLimit = currentBlocker = 0;
            return;
        }

        // Looks for the entry blocking the next level; e.g. at CurrentLevel 4 an entry with
        // BlockObjectLevel 5 and RequiredUserLevel 12 gives currentBlocker 5 and currentLimit 12,
        // and with several such entries only the first counts.
        BlockUpgradeDetails blockUpgradeDetails = Details.Setup.BlockUpgradeDetails.FirstOrDefault(o => o.BlockObjectLevel == Details.CurrentLevel + 1);

        if (blockUpgradeDetails != null)
        {
            isLocked = true;
            currentBlocker = blockUpgradeDetails.BlockObjectLevel;
            currentLimit = blockUpgradeDetails.RequiredUserLevel;
        }
        else
        {
            isLocked = false;
            currentLimit = currentBlocker = 0;
        }
    }

    public override void UpdateUI()
    {
        valueText.text = $"+{Details.GetCurrentPower().AbbrivateNum()} $";
        priceText.text = Details.GetCurrentPrice().AbbrivateNum();

        // CurrentLevel -1 means not yet bought and shows a dash; otherwise the display is
        // one-based, so level 0 reads Lvl 1.
        if (Details.CurrentLevel == -1)
        {
            levelText.text = $"-";
        }
        else
        {
            levelText.text = $"Lvl {Details.CurrentLevel + 1}";
        }

        UpdateState();
        progressionController.UpdateUI(Details);

        // With a single sprite stage the index is not recomputed, so it equals
        // previousMultiplierIndex and no evolve popup can open.
        int nextIndex = previousMultiplierIndex;

        if (Details.Setup.ObjectDetail.SpriteDetails.Count > 1)
        {
            nextIndex = Details.GetTargetPowerMultiplierIndex();
        }

        ProductDetail productDetail = null;
        if (Details.Setup.ObjectDetail.SpriteDetails.Count > 1)
        {
            // ElementAt needs the target index to be below the number of sprite stages.
            productDetail = Details.Setup.ObjectDetail.SpriteDetails.ElementAt(nextIndex);
        }
        else
        {
            productDetail = Details.Setup.ObjectDetail.SpriteDetails.ElementAt(0);
        }

        // A popup opens only during a tap that moved the stage to a value from 1 up to the
        // multiplier-level count; e.g. stage 0 to 1 with 3 levels qualifies, a change back to 0
        // does not.
        if (isUpgrading && previousMultiplierIndex != nextIndex && nextIndex > 0 && nextIndex <= Details.Setup.PowerMultiplierLevels.Count)
        {
            isEvolving = true;
            var evolvePopupInstance = Instantiate(evolvePopup);
            MonoSingleton<PopupManager>.Instance.Show(evolvePopupInstance, 0f, false);
            // from is the image captured before the tap, to the first image of the new stage.
            evolvePopupInstance.from = previousMarketSprite;
            evolvePopupInstance.to = productDetail.SpriteDetails[0].Image;
            evolvePopupInstance.Init(nextIndex, Details.Setup.PowerMultiplierLevels.Count);
            evolvePopupInstance.OnClose += (p) => isEvolving = false;
        }

        productImage.sprite = productDetail.MarketItemImage;
    }

    /// <summary>
    /// Caches the state that OnHoldTap checks and passes its numeric enum value to the animator's
    /// State parameter.
    /// </summary>
    public override void UpdateState()
    {
        state = DetermineState();
        animator.SetInteger("State", (int)state);
    }

    public ProductMarketState DetermineState()
    {
        // Without the user data manager every card reads as Locked.
        if (IDUserDataManager.Instance == null)
        {
            return ProductMarketState.Locked;
        }

        ProductMarketState state;

        bool isAvailable = IDUserDataManager.Instance.Currency >= Details.GetCurrentPrice();

        // MaxLevel - 1 is the last zero-based level; e.g. MaxLevel 10 completes at level 9, shown
        // as Lvl 10. This also overwrites the price text UpdateUI has just set.
        if (Details.CurrentLevel >= Details.Setup.MaxLevel - 1)
        {
            state = ProductMarketState.Completed;
            priceText.text = "COMPLETED";
        }
        else if (Details.CurrentLevel == -1)
        {
            // Not bought yet: Unlocked when affordable, Locked when not.
            if(isAvailable)
            {
                state = ProductMarketState.Unlocked;
            }
            else
            {
                state = ProductMarketState.Locked;
            }
        }
        else
        {
            if (isAvailable)
            {
                state = ProductMarketState.Available;
            }
            else
            {
                state = ProductMarketState.NotEnoughCurrency;
            }
        }

        // A level block replaces the state computed above until the player's level reaches
        // currentLimit; the lock fields are then cleared here.
        if (isLocked)
        {
            if (MonoSingleton<LevelManager>.Instance.CurrentLevel >= currentLimit)
            {
                isLocked = false;
                currentBlocker = 0;
                currentLimit = 0;
            }
            else
            {
                state = ProductMarketState.UpgradeBlocked;
                priceText.text = string.Format("REQUIRED LEVEL " + currentLimit);
            }
        }

        // The progression bar is hidden for unbought or blocked cards and shown otherwise.
        if (state == ProductMarketState.Locked || state == ProductMarketState.UpgradeBlocked || state == ProductMarketState.Unlocked)
        {
            progressionController.gameObject.SetActive(false);
        }
        else
        {
            if (progressionController.gameObject.activeInHierarchy == false)
            {
                progressionController.gameObject.SetActive(true);
            }
        }

        return state;
    }



    private void OnHoldTap(bool isFirstTap)
    {
        // The tutorial hook and the sound run even while the evolve popup is open.
        if (isFirstTap && TutorialManager.TutorialOnProgress)
        {
            TutorialManager.OnFirstItemUnlocked();
        }

        SoundManager.PlaySound(AudioTypes.ItemUpgrade, 1);

        if (isEvolving)
        {
            return;
        }

        FlashBackground();

        // Captured before the event changes the level, so UpdateUI can tell whether this tap
        // crossed into a new stage.
        previousMultiplierIndex = Details.GetTargetPowerMultiplierIndex();

        if (Details.Setup.ObjectDetail.SpriteDetails.Count > 1)
        {
            // The image is only recorded when the index is within the sprite stages.
            if (previousMultiplierIndex < Details.Setup.ObjectDetail.SpriteDetails.Count)
            {
                previousMarketSprite = Details.Setup.ObjectDetail.SpriteDetails[previousMultiplierIndex].SpriteDetails[0].Image;
            }
        }

        // State comes from the last UpdateState: an owned, affordable item upgrades; only an item
        // not bought yet goes to the purchase handler.
        if (state == ProductMarketState.Available)
        {
            OnUpgrade?.Invoke(this);
        }
        else if (Details.CurrentLevel == -1)
        {
            OnPurchase?.Invoke(this);
        }

        // Re-checks blocking for the new next level, then refreshes with isUpgrading set for this
        // single call.
        DetermineLockState();
        isUpgrading = true;
        UpdateUI();
        isUpgrading = false;
    }

    public override void Init()
    {
    }

    public override void CleanUp()
    {
        // Removes the level-up handler Init added.
        if (isListeningLevelUp)
        {
            MonoSingleton<LevelManager>.Instance.OnLevelUp -= UpdateUI;
        }
    }

    /// <summary>
    /// For 2 s the two evolve images swap sizes via PingPong every 0.2 s while both flashes grow
    /// from 0 to 1 and spin opposite ways at 90 degrees per second; the flashes then grow to 2 over
    /// 0.1 s, the normal image returns, and they shrink away over 0.4 s.
    /// </summary>
    private IEnumerator EvolveAnimationRoutine()
    {
        productImage.gameObject.SetActive(false);
        productEvolveImage.gameObject.SetActive(true);
        productEvolveImage2.gameObject.SetActive(true);
        evolveFlash.gameObject.SetActive(true);
        evolveFlash2.gameObject.SetActive(true);
        productEvolveImage.transform.localScale = Vector3.one;
        productEvolveImage2.transform.localScale = Vector3.zero;
        evolveFlash.transform.localScale = Vector3.zero;
        evolveFlash2.transform.localScale = Vector3.zero;

        float timer = 0f;
        float animTime = 2f;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            // E.g. at timer 0.3, PingPong gives 0.1 and imageT 0.5, halfway through a swap.
            float imageT = Mathf.InverseLerp(0f, 0.2f, Mathf.PingPong(timer, 0.2f));
            float imageEaseT = Ease.EaseInOutSine(0f, 1f, imageT);
            float flashT = Mathf.InverseLerp(0f, animTime, timer);
            float flashEaseT = Ease.EaseOutSine(0f, 1f, flashT);

            productEvolveImage.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, imageEaseT);
            productEvolveImage2.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, imageEaseT);
            evolveFlash.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, flashEaseT);
            evolveFlash2.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, flashEaseT);

            evolveFlash.transform.rotation *= Quaternion.Euler(0f, 0f, 90f * TimeManager.DeltaTime);
            evolveFlash2.transform.rotation *= Quaternion.Euler(0f, 0f, -90f * TimeManager.DeltaTime);

            yield return null;
        }

        timer = 0f;
        animTime = .1f;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;

            evolveFlash.transform.rotation *= Quaternion.Euler(0f, 0f, 90f * TimeManager.DeltaTime);
            evolveFlash2.transform.rotation *= Quaternion.Euler(0f, 0f, -90f * TimeManager.DeltaTime);
            evolveFlash.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 2f, t);
            evolveFlash2.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 2f, t);

            yield return null;
        }

        productImage.gameObject.SetActive(true);
        productEvolveImage.gameObject.SetActive(false);
        productEvolveImage2.gameObject.SetActive(false);

        timer = 0f;
        animTime = .4f;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;

            evolveFlash.transform.rotation *= Quaternion.Euler(0f, 0f, 90f * TimeManager.DeltaTime);
            evolveFlash2.transform.rotation *= Quaternion.Euler(0f, 0f, -90f * TimeManager.DeltaTime);
            evolveFlash.transform.localScale = Vector3.Lerp(Vector3.one * 2f, Vector3.zero, t);
            evolveFlash2.transform.localScale = Vector3.Lerp(Vector3.one * 2f, Vector3.zero, t);

            yield return null;
        }

        evolveFlash.gameObject.SetActive(false);
        evolveFlash2.gameObject.SetActive(false);
        isEvolving = false;
    }

    /// <summary>
    /// Takes the closing popup as its argument and clears isEvolving so taps work again.
    /// </summary>
    private void OnEvolvePopupClosed(PopupBase sender)
    {
        isEvolving = false;
    }
}
