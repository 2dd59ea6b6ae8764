/*
 * Runs one floor of the production game. It listens to its ProductFactory's spawn events, takes
 * pooled IdleProduct objects for them, tracks them in SpawnedProducts, and stays subscribed to
 * each product's crush, deactivate and stuck callbacks until that product deactivates. A crushed
 * product triggers the configured effects: particles, splash and splatter, a crushed sprite, and
 * explosions. Special products then get a slow-motion bonus sequence, and regular ones give
 * experience and money. Start either opens the floor at once or hides its container until it is
 * unlocked, and starts a once-per-second poll that toggles frenzy particles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using GarnoNo.Haptic;
using GarnoNo.Splatter;
using UnityEngine;
using UnityEngine.Events;

public class Factory : MonoBehaviour
{
    /// <summary>
    /// Products currently live on this floor. The spawn handlers add entries and ProductDeactivated
    /// removes them; Explosion pushes only products in this list.
    /// </summary>
    [HideInInspector] public List<IdleProduct> SpawnedProducts;

    [SerializeField] private ProductFactory productionFactory;
    [SerializeField] private ProductionLineMoving productionLine;
    [SerializeField] private MachineMoving machine;
    [SerializeField] private ShutterUnlockAnimation shutterAnimation;
    [SerializeField] private GameObject factoryContainer;
    [SerializeField] private Shake shake;
    [SerializeField] private FloorMarketHandler floorMarket;
    public int FloorNumber;
    public UnityAction OnSpecialItemCrush;
    [SerializeField] private FrenzyModeParticleHandler frenzyParticles;
    [SerializeField] private CanvasGroup zoomFloorCanvas;
    public Transform bonusAppearPos;
    
    /// <summary>
    /// Reused buffer of ten for OverlapCircleNonAlloc, so one destructive explosion handles at most
    /// ten products and ignores any further overlaps.
    /// </summary>
    private Collider2D[] productsToExplode;
    private SoundObject machineStuckSound;
    /// <summary>
    /// Static, so it is shared by every floor. Together with lastPlayedSound it stops the same
    /// crush sound from replaying within dontPlayCoolDown (0.05 s) during destructive explosions.
    /// </summary>
    private static float lastSoundPlayedAt = 0;
    private static AudioTypes lastPlayedSound = 0;
    private float dontPlayCoolDown = .05f;
    /// <summary>
    /// Captured in Start; the slow-motion routine scales from this value and restores it.
    /// </summary>
    private float initialFixedDeltaTime;
    /// <summary>
    /// Looked up by FloorNumber on every access. FloorNumber must be a valid index into the setup's
    /// factory list, or ElementAt throws.
    /// </summary>
    private FactorySettings factorySettings => MonoSingleton<FactoryManager>.Instance.FactorySetup.Factories.ElementAt(FloorNumber);
    public int RequiredLevel => factorySettings.RequiredLevel;
    public double UnlockPrice => factorySettings.UnlockPrice;

    /// <summary>
    /// A floor counts as unlocked if a custom factory number is set, the remote config unlocks all
    /// floors, or the saved count is at least FloorNumber. For example, UnlockedFactories = 2
    /// unlocks floors 0, 1 and 2.
    /// </summary>
    public bool IsFactoryUnlocked => MonoSingleton<ABManager>.Instance.CustomFactoryNumber != 0 ||
                                     MonoSingleton<ABManager>.Instance.FirebaseConfigDetails.IsFactoriesUnlocked ||
                                     (IDUserDataManager.Instance.UnlockedFactories >= FloorNumber);


    private void Start()
    {
        SpawnedProducts = new List<IdleProduct>();
        productsToExplode = new Collider2D[10];
        // Stored before any slow motion can change Time.fixedDeltaTime, so that restoring it
        // returns to the real base value.
        initialFixedDeltaTime = Time.fixedDeltaTime;
        productionFactory.OnProductSpawn += OnProductSpawn;
        productionFactory.OnSpecialProductSpawn += OnSpecialProductSpawn;
        // Locked floors still subscribe to spawn events, but both spawn handlers return early
        // while IsFactoryUnlocked is false.
        if (IsFactoryUnlocked)
        {
            UnlockFactory(false);
        }
        else
        {
            factoryContainer.SetActive(false);
        }

        StartCoroutine(FrenzyChecker());
    }

    /// <summary>
    /// Passing true plays the shutter routine. Passing false finalizes the shutter immediately and
    /// opens the floor.
    /// </summary>
    public void UnlockFactory(bool withAnim)
    {
        if (withAnim)
        {
            StartCoroutine(UnlockAnimRoutine());
        }
        else
        {
            OpenFactory();
        }
    }

    /// <summary>
    /// Keeps GameManager's unlock flag set for the whole sequence. It opens the factory in
    /// animating mode so the shutter is not finalized mid-animation, waits 1.75 s of scaled time,
    /// then raises the floor market.
    /// </summary>
    private IEnumerator UnlockAnimRoutine()
    {
        MonoSingleton<GameManager>.Instance.IsFactoryUnlockInProgress = true;
        shutterAnimation.StartAnimation();
        OpenFactory(true);
        yield return new WaitForSeconds(1.75f);
        floorMarket.MoveUp();
        MonoSingleton<GameManager>.Instance.IsFactoryUnlockInProgress = false;
    }

    private void OpenFactory(bool isAnimating = false)
    {
        if (!isAnimating)
        {
            shutterAnimation.FinalizeAnimation();
        }

        factoryContainer.SetActive(true);
        // When the remote config unlocks every floor, no starter product is inserted.
        if (!MonoSingleton<ABManager>.Instance.FirebaseConfigDetails.IsFactoriesUnlocked)
        {
            StartCoroutine(DelayedFirstProductUnlock());
        }
    }

    private IEnumerator DelayedFirstProductUnlock()
    {
        yield return new WaitForEndOfFrame();
        // Floor 0 never gets a starter product here; other floors get one only while the manager's
        // target floor is above 0.
        if (FloorNumber > 0 && MonoSingleton<FactoryManager>.Instance.TargetFloor > 0)
        {
            // The first available product is reset to its base level and then inserted as the
            // floor's starter.
            var productToSpawn = productionFactory.availableProducts.ElementAt(0);
            productToSpawn.ResetLevel();
            InsertNewProduct(productToSpawn);
            MonoSingleton<MarketManager>.Instance.UpdateMarketUI();
        }
    }

    private void OnProductSpawn(IdleProductDetails productToSpawn)
    {
        if (IsFactoryUnlocked == false)
        {
            return;
        }

        int productIndex = 0;
        // A product with a single sprite variant always uses index 0. Otherwise its power
        // multiplier index chooses the variant.
        if (productToSpawn.Setup.ObjectDetail.SpriteDetails.Count > 1)
        {
            productIndex = productToSpawn.GetTargetPowerMultiplierIndex();
        }

        // Clamps to the last variant; for example, 3 variants with index 5 gives index 2.
        if (productIndex >= productToSpawn.Setup.ObjectDetail.SpriteDetails.Count)
        {
            productIndex = productToSpawn.Setup.ObjectDetail.SpriteDetails.Count - 1;
        }
        var poolObj = MonoSingleton<ObjectPooler>.Instance
            .GetPooledObject<IdleProduct>(productToSpawn.Setup.ObjectDetail.SpriteDetails[productIndex].PoolKey);
        // Passing false keeps local placement instead of world position, so the product appears at
        // the factory's spawn point.
        poolObj.transform.SetParent(productionFactory.transform, false);
        poolObj.SetIdleProductDetails(productToSpawn);
        SpawnedProducts.Add(poolObj);
        poolObj.LinePos = productionLine.ProductionLineTransform.position.y;
        // These subscriptions are removed in ProductDeactivated, so a pooled object that is reused
        // does not build up handlers from earlier spawns.
        poolObj.OnCrushed = poolObj.OnCrushed + ProductOnCrushed;
        poolObj.OnDeactivate = poolObj.OnDeactivate + ProductDeactivated;
        poolObj.OnStucked = poolObj.OnStucked + ProductOnStucked;
    }

    private void OnSpecialProductSpawn(IdleProductDetails productToSpawn)
    {
        if (IsFactoryUnlocked == false)
        {
            return;
        }

        // Special products always use the first sprite variant and are placed one unit left of the
        // normal spawn point.
        var poolObj = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<IdleProduct>(productToSpawn.Setup
            .ObjectDetail.SpriteDetails[0].PoolKey);
        poolObj.transform.SetParent(productionFactory.transform, false);
        poolObj.transform.position += Vector3.left;
        poolObj.SetIdleProductDetails(productToSpawn);
        SpawnedProducts.Add(poolObj);
        poolObj.LinePos = productionLine.ProductionLineTransform.position.y;
        poolObj.OnCrushed = poolObj.OnCrushed + ProductOnCrushed;
        poolObj.OnDeactivate = poolObj.OnDeactivate + ProductDeactivated;
        poolObj.OnStucked = poolObj.OnStucked + ProductOnStucked;
    }

    /// <summary>
    /// Runs when a product goes back to the pool. It detaches this floor's handlers and drops the
    /// product from tracking.
    /// </summary>
    private void ProductDeactivated(PoolableObject sender)
    {
        if (sender is IdleProduct idleProduct)
        {
            idleProduct.OnCrushed = idleProduct.OnCrushed - ProductOnCrushed;
            idleProduct.OnDeactivate = idleProduct.OnDeactivate - ProductDeactivated;
            idleProduct.OnStucked = idleProduct.OnStucked - ProductOnStucked;
            SpawnedProducts.Remove(idleProduct);
        }
    }

    private void ProductOnStucked(IdleProduct product)
    {
        // Paired with the decrement in ProductOnCrushed when a product that cannot move is
        // crushed.
        productionLine.LineStuckCount++;
    }

    private void ProductOnCrushed(IdleProduct product)
    {
        if (TutorialManager.TutorialOnProgress)
        {
            TutorialManager.IncrementCrushedCount();
        }

        // Haptics fire only for the floor currently being viewed.
        if (MonoSingleton<FactoryManager>.Instance.ActiveFactory == this)
        {
           RubyHapticManager.Haptic(HapticTypes.LightImpact);
        }
        
        if (!product.CanMove)
        {
            productionLine.LineStuckCount--;
        }
        var productSetup = product.ProductDetail;
        Vector3 productPos = product.transform.position;
        // Uses the product's x but the production line's y, so effects land on the line surface.
        Vector3 effectPos = new Vector3(productPos.x, productionLine.ProductionLineTransform.position.y, 0);
        if (productSetup.HasParticles)
        {
            ParticleEffect(productSetup.Particle, productPos);
        }

        if (productSetup.HasSplashEffect)
        {
            SplashEffect(product.GetLastSelectedSprite(), effectPos, productPos);
        }

        if (productSetup.HasCrushedItem)
        {
            productionLine.CrushEffect(product.GetLastSelectedSprite().CrushedImage, effectPos);
        }

        if (productSetup.HasExplosion)
        {
            // A positive radius first destroys nearby products, and then the push applies to
            // whatever still moves.
            if (productSetup.explosionRadius > 0)
            {
                DestructiveExplosion(effectPos, productSetup.explosionRadius);
            }

            Explosion(effectPos);
        }

        // Special products give no experience or money. Instead they trigger slow motion, a
        // special particle and OnSpecialItemCrush, which FactoryManager relays.
        if (productSetup.IsSpecialProduct)
        {
            StartCoroutine(BonusSlowMotionRoutine());
            ParticleManager.SpecialParticleAt(product.transform.position);
            OnSpecialItemCrush?.Invoke();
        }
        else
        {
            HandleExpAndMoney(product);
        }
    }

    /// <summary>
    /// Eases timeScale from 1 to 0.1 over 0.5 real seconds, holds for BonusItemCrushSlowMotionTime
    /// real seconds, then eases back. fixedDeltaTime is scaled by the same factor (for example 0.02
    /// becomes 0.002), so physics steps per real second stay the same.
    /// </summary>
    private IEnumerator BonusSlowMotionRoutine()
    {
        float timer = 0;
        float transitionTime = .5f;
        float slowMotionTime = MonoSingleton<GameManager>.Instance.Settings.BonusItemCrushSlowMotionTime;
        var targetTimescale = 0.1f;

        while (timer < transitionTime)
        {
            // Unscaled time is needed because scaled delta would shrink as timeScale drops, which
            // would stretch the transition.
            timer += Time.unscaledDeltaTime;
            // On the last frame t can exceed 1; Mathf.Lerp clamps it, and the assignments after
            // the loop set the exact value.
            float t = timer / transitionTime;

            // Smoothly decrease the time scale
            Time.timeScale = Mathf.Lerp(1f, targetTimescale, t);
            Time.fixedDeltaTime = Mathf.Lerp(initialFixedDeltaTime, initialFixedDeltaTime * targetTimescale, t);
            yield return null; // Update per frame
        }

        // Ensure it reaches exactly the target
        Time.timeScale = targetTimescale;
        Time.fixedDeltaTime = initialFixedDeltaTime * targetTimescale;
        // A realtime wait, so the hold length is not multiplied by the 0.1 time scale.
        yield return new WaitForSecondsRealtime(slowMotionTime);

        timer = 0f;
        while (timer < transitionTime)
        {
            timer += Time.unscaledDeltaTime;
            float t = timer / transitionTime;

            // Smoothly transition back to normal time scale
            Time.timeScale = Mathf.Lerp(targetTimescale, 1f, t);
            Time.fixedDeltaTime = Mathf.Lerp(initialFixedDeltaTime * targetTimescale, initialFixedDeltaTime, t);
            yield return null; // Update per frame
        }

        // Ensure it reaches exactly normal time scale
        Time.timeScale = 1f;
        Time.fixedDeltaTime = initialFixedDeltaTime;
    }

    public void UpgradeMachineSize()
    {
        machine.UpdateMachineSize();
    }

    private void Explosion(Vector3 position)
    {
        // Pushes only products that can still move, from the effect position, with force 60000 and
        // range 15.
        foreach (var prod in SpawnedProducts.Where(o => o.CanMove))
        {
            prod.GetComponent<Rigidbody2D>().AddExplosionForce(60000, position, 15);
        }

        shake.shakeDuration = 0.25f;
    }

    private void DestructiveExplosion(Vector3 position, float radius)
    {
        // Collects colliders on the "Product" layer within the radius into the shared buffer and
        // returns how many were filled.
        int targetCount = Physics2D.OverlapCircleNonAlloc(position, radius, productsToExplode,
            1 << LayerMask.NameToLayer("Product"));
        for (int i = 0; i < targetCount; i++)
        {
            IdleProduct target = productsToExplode.ElementAt(i).GetComponent<IdleProduct>();
            // Other explosive products caught in the blast give experience and money and are
            // deactivated without invoking OnCrushed, so their own explosions do not chain.
            if (target.ProductDetail.HasExplosion)
            {
                HandleExpAndMoney(target);
                target.Deactivate();
                continue;
            }

            var crushSoundPlayedRecently = target.ProductDetail.CrushSound == lastPlayedSound &&
                                           Time.time - lastSoundPlayedAt < dontPlayCoolDown;
            // A product with no crush subscriber is left in place.
            if (target.OnCrushed != null)
            {
                // Special products always play their sound. Others play only if active on the
                // current floor, the camera is not zoomed out, and the same sound has not played
                // within the cooldown.
                if (target.ProductDetail.IsSpecialProduct ||
                    (MarketManager.ItemActiveInCurrentFloor(target) &&
                     !MonoSingleton<GameManager>.Instance.CameraZoomHandler.IsZoomedOut && !crushSoundPlayedRecently))
                {
                    SoundManager.PlaySound(target.ProductDetail.CrushSound);
                    lastPlayedSound = target.ProductDetail.CrushSound;
                    lastSoundPlayedAt = Time.time;
                }

                // Runs the full crush handling for the target, including its effects and rewards,
                // before it returns to the pool.
                target.OnCrushed.Invoke(target);
                target.Deactivate();
            }
        }

        shake.shakeDuration = 0.25f;
    }

    protected virtual void ParticleEffect(CrushObject particle, Vector3 position)
    {
        // Spawns the particle half a unit above the product.
        ParticleManager.CrushParticleAt(position + Vector3.up * .5f, particle);
    }

    protected virtual void SplashEffect(SpriteDetail spriteDetail, Vector3 effectPosition, Vector3 productPosition)
    {
        //SpawnPosition
        Vector3 spawnPos = effectPosition;
        // One random color is shared by the splash particle and the machine splatter.
        Color randomColor = spriteDetail.GetRandomColor();
        ParticleManager.SplashParticleAt(spawnPos, randomColor);
        var machineSizeUpgrade =
            MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSize, FloorNumber);
        float posRatio = -0.1f - (machineSizeUpgrade.CurrentLevel + 1) * 0.005f;
        // The splatter uses the effect's x at the machine splash transform's y and is parented to
        // that transform.
        MonoSingleton<SplatterSystem>.Instance.LeaveSplatter(new Vector3(spawnPos.x, machine.MachineSplashTransform.position.y, 0), randomColor,
            machine.MachineSplashTransform);
        productionLine.LeaveSplashOnProductLine(spriteDetail, effectPosition);
    }

    public void InsertNewProduct(IdleProductDetails spawnDetails)
    {
        productionFactory.InsertNewProduct(spawnDetails);
    }

    public void OnUnlockButtonClick()
    {
        // Stores this floor number as the unlocked count. Because IsFactoryUnlocked compares with
        // >=, lower floors stay unlocked.
        IDUserDataManager.Instance.UnlockedFactories = FloorNumber;
        UnlockFactory(true);
    }

    /// <summary>
    /// Experience is 30% of current power, doubled by the LevelFaster booster; money equals current
    /// power. For example, power 100 gives 30 exp (60 with the booster) and 100 money, passed along
    /// with the product's y.
    /// </summary>
    private void HandleExpAndMoney(IdleProduct idleProduct)
    {
        var productData = idleProduct.GetProductDetails();
        var exp = productData.GetCurrentPower() * .3;
        exp *= MonoSingleton<MarketManager>.Instance.IsBoosterActive(BoosterType.LevelFaster) ? 2 : 1;
        IDUserDataManager.Instance.AddUserExp(exp);
        MonoSingleton<MoneyManager>.Instance.AddMoney(productData.GetCurrentPower(), idleProduct.transform.position.y);
    }

    public MachineMoving GetMachine()
    {
        return machine;
    }

    /// <summary>
    /// Polls every second of scaled time for the life of the component. The local flag makes
    /// OnFrenzyStart and OnFrenzyEnd each fire once per booster transition.
    /// </summary>
    private IEnumerator FrenzyChecker()
    {
        bool isFrenzyActive = false;
        while (true)
        {
            if (!isFrenzyActive && MonoSingleton<MarketManager>.Instance.IsBoosterActive(BoosterType.ManagerFrenzy))
            {
                isFrenzyActive = true;
                OnFrenzyStart();
            }

            if (isFrenzyActive && !MonoSingleton<MarketManager>.Instance.IsBoosterActive(BoosterType.ManagerFrenzy))
            {
                isFrenzyActive = false;
                OnFrenzyEnd();
            }

            yield return new WaitForSeconds(1);
        }
    }

    public void OnFrenzyStart()
    {
        // Particles are toggled only while their object is active in the hierarchy.
        if (frenzyParticles.gameObject.activeInHierarchy)
        {
            frenzyParticles.StartParticles();
        }
    }

    public void OnFrenzyEnd()
    {
        if (frenzyParticles.gameObject.activeInHierarchy)
        {
            frenzyParticles.StopParticles();
        }
    }

    public void HandleZoomFloorCanvas(bool interactible, bool blockRaycast)
    {
        zoomFloorCanvas.interactable = interactible;
        zoomFloorCanvas.blocksRaycasts = blockRaycast;
    }

    public void OnZoomFloorButtonTap()
    {
        // Passing allowSameFloor as true means tapping the floor already shown still recenters the
        // camera.
        MonoSingleton<FactoryManager>.Instance.SetFloor(FloorNumber, true);
    }

    public ProductFactory GetProductionFactory()
    {
        return productionFactory;
    }
}
