/*
 * Offers a timed bonus once the player reaches level 2. At random intervals a button becomes
 * tappable and stays live for a fixed window while a fill image drains. Tapping it raises
 * OnSpecialProductSpawn. The reward amount is fixed when the button lights up, and a popup shows
 * it only when the factory reports that the special product was crushed. Purchase events keep the
 * ads flag current, because with ads on the offer waits until an interstitial can be shown. Update
 * drives the whole cycle from lastSpawnedTime, activatedTime and the canSpawn flag.
 */
using GarnoNo;
using GarnoNo.Haptic;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BonusManager : RGMonoBehaviour
{
    /// <summary>
    /// Raised from OnBonusTap and may be null when nothing has subscribed.
    /// </summary>
    public UnityAction OnSpecialProductSpawn;

    [SerializeField] private TopMenuHandler topMenuHandler;
    [SerializeField] private Button bonusButton;
    [SerializeField] private PopupBonus bonusPopupTemplate;
    [SerializeField] private Image fillImage;
    [SerializeField] private ParticleSystem bonusStarParticle;

    /// <summary>
    /// Reward computed when the button becomes tappable; OnSpecialProductCrush passes the latest
    /// value to the popup.
    /// </summary>
    private double moneyAmount;

    private float lastSpawnedTime;
    /// <summary>
    /// Seconds to wait between offers, replaced after each offer by CalculateNewInterval with a
    /// value between minSpawn and maxSpawn.
    /// </summary>
    private float spawnInterval = 5;
    private float activatedTime;
    /// <summary>
    /// Seconds the button stays tappable, also used as the length of the fill tween.
    /// </summary>
    private float duration = 15;

    private float minSpawn = 30;
    private float maxSpawn = 60;

    private bool canSpawn = true;
    private bool isBonusAnimActive = false;
    private bool isFirstLevel = true;
    private bool hasAds = true;

    void Start()
    {
        PurchaseManager.Instance.OnPurchaseInitialized += CheckHasAds;
        hasAds = PurchaseManager.Instance.HasAds;
        PurchaseManager.Instance.OnPurchaseCompleted += OnPurchaseCompleted;
        topMenuHandler.OnLevelUp += LevelCheck;
        FactoryManager.Instance.OnSpecialProductCrush += OnSpecialProductCrush;
        LevelCheck();
        bonusButton.interactable = false;
        canSpawn = true;
        CalculateNewInterval();
    }

    void CheckHasAds()
    {
        hasAds = PurchaseManager.Instance.HasAds;
    }

    // Update is called once per frame
    void Update()
    {
        if (isFirstLevel)
        {
            return;
        }

        if (canSpawn && Time.time - lastSpawnedTime >= spawnInterval)
        {
            // With ads on and no interstitial ready, moving the timer 5 s forward makes the check
            // repeat about 5 s later instead of every frame.
            if (hasAds && !AdsManager.Instance.CanShowInterstitial())
            {
                lastSpawnedTime += 5;
                return;
            }

            CalculateNewInterval();
            bonusButton.interactable = true;
            var totalMarketRevenue = MarketManager.Instance.GetTotalProductRevenue();
            // Example: revenue 200 gives 180 to 900, and a next price of 1,200 sets the floor
            // below at 150 to 240, so smaller rolls are raised to it.
            moneyAmount = Random.Range(.9f, 4.5f) * totalMarketRevenue;
            var minPrice = MarketManager.Instance.GetNextProductPrice();
            moneyAmount = Mathf.Max((float) moneyAmount, (float) (minPrice / Random.Range(5f, 8f)));
            canSpawn = false;
            activatedTime = Time.time;
            bonusStarParticle.Play();
            SoundManager.PlaySound(AudioTypes.BonusAvailable);
        }

        // Runs every frame during the window; isBonusAnimActive makes the tween start only once.
        if (!canSpawn)
        {
            if (!isBonusAnimActive)
            {
                OnBonusButtonActive();
                isBonusAnimActive = true;
            }

            // Closes the window after duration even when the tween has not yet reported its end.
            if (Time.time - activatedTime >= duration)
            {
                bonusButton.interactable = false;
                canSpawn = true;
                lastSpawnedTime = Time.time;
            }
        }
    }

    private void OnDestroy()
    {
        if (PurchaseManager.Instance)
        {
            PurchaseManager.Instance.OnPurchaseInitialized -= CheckHasAds;
            PurchaseManager.Instance.OnPurchaseCompleted -= OnPurchaseCompleted;
        }

        if (FactoryManager.Instance)
        {
            FactoryManager.Instance.OnSpecialProductCrush -= OnSpecialProductCrush;
        }
    }

    void CalculateNewInterval()
    {
        var minMultiplied = minSpawn * 100;
        var maxMultiplied = maxSpawn * 100;
        // With the default bounds this yields 30 to 60 seconds.
        spawnInterval = Random.Range(minMultiplied, maxMultiplied) / 100;
    }

    public void OnBonusTap()
    {
        RubyHapticManager.Haptic(HapticTypes.LightImpact, false);
        SpawnSpecialProduct();
        lastSpawnedTime = Time.time;
        canSpawn = true;
        bonusButton.interactable = false;
    }

    public void OnBonusButtonActive()
    {
        // iTween calls OnBonusUpdate and OnBonusAnimEnd by name on this GameObject, so renaming
        // either one silently stops the fill or the reset.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "onupdate", "OnBonusUpdate", "time", duration,
            "oncomplete", "OnBonusAnimEnd"));
    }

    void OnBonusUpdate(float fillAmount)
    {
        fillImage.fillAmount = fillAmount;
    }

    public void OnBonusAnimEnd()
    {
        bonusButton.interactable = false;
        isBonusAnimActive = false;
        canSpawn = true;
        lastSpawnedTime = Time.time;
    }

    void LevelCheck()
    {
        // Unsubscribing after the first success makes the switch one-way, and the first wait is
        // measured from this moment.
        if (LevelManager.Instance.CurrentLevel >= 2)
        {
            //start spawning from this level
            lastSpawnedTime = Time.time;
            isFirstLevel = false;
            topMenuHandler.OnLevelUp -= LevelCheck;
        }
    }

    void OnPurchaseCompleted(string arg)
    {
        // Only this product id turns off the interstitial gate.
        if (arg == "removeads")
        {
            hasAds = false;
        }
    }

    void SpawnSpecialProduct()
    {
        if (OnSpecialProductSpawn != null)
        {
            OnSpecialProductSpawn.Invoke();
        }
    }

    void OnSpecialProductCrush()
    {
        var popup = Instantiate(bonusPopupTemplate);
        PopupManager.Instance.Show(popup, 0, false);
        popup.Init(moneyAmount);
    }

    public void ResetWaitTime()
    {
        lastSpawnedTime = Time.time;
    }
}
