/*
 * Drives one factory floor's conveyor. Each physics step scrolls the top belt, sets the 2D surface
 * effector's speed and steps every tracked crushed product and splash effect at that speed, while
 * Update turns the gears. The speed comes from MarketManager for this factory's floor and is zero
 * while LineStuckCount is positive. Crush and splash effects come from the ObjectPooler, are
 * tracked in lists and are removed through their deactivation events.
 */
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;
using Random = UnityEngine.Random;

public class ProductionLineMoving : RGMonoBehaviour
{

    public Transform ProductionLineTransform;
    
    [SerializeField] private Transform topLine = default;
    [SerializeField] private SurfaceEffector2D surfaceEffector = default;
    [SerializeField] private List<GearRotator> gears = default;
    [SerializeField] private Factory factory;
    
    public List<CrushedProduct> CrushedProducts;
    public List<SplashEffect> SplashEffects;
    private float timer;
    public int LineStuckCount;
    /// <summary>
    /// This is the wrap period of the belt scroll in world units.
    /// </summary>
    private float xRepeat = 1.19f;
    
    private void Start()
    {
        CrushedProducts = new List<CrushedProduct>();
        SplashEffects = new List<SplashEffect>();
    }
    
    
    private void FixedUpdate()
    {
        // The timer accumulates distance, and Repeat wraps it into the range [0, 1.19) for the
        // belt's x position. For example, a timer of 2.5 gives 2.5 - 2 * 1.19 = 0.12.
        timer += Time.fixedDeltaTime * GetLineSpeed();
        topLine.position = 
            new Vector3(Mathf.Repeat(timer, xRepeat), topLine.position.y, topLine.position.z);
        surfaceEffector.speed = GetLineSpeed();

        // Iterating backwards keeps the loop valid if a step deactivates an item and its handler
        // removes it from the list.
        for (int i = CrushedProducts.Count - 1; i >= 0; i--)
        {
            var cp = CrushedProducts.ElementAt(i);
            cp.FixedStep(GetLineSpeed());
        }
        
        for (int i = SplashEffects.Count - 1; i >= 0; i--)
        {
            var splash = SplashEffects.ElementAt(i);
            splash.FixedStep(GetLineSpeed());
        }
    }

    private void Update()
    {
        foreach (var gear in gears)
        {
            gear.RotateGear(GetLineSpeed());
        }
    }

    private float GetLineSpeed()
    {
        // Any positive stuck count halts the belt, the effects and the gears together.
        return LineStuckCount > 0 ? 0 : MonoSingleton<MarketManager>.Instance.GetLineSpeed(factory.FloorNumber);
    }

    public void LeaveSplashOnProductLine(SpriteDetail spriteDetail, Vector3 position)
    {
        // Creates three splashes at random x offsets in [-0.5, 0.5] around position. Each one is
        // set up with a random color from spriteDetail and its index.
        for (int i = 0; i < 3; i++)
        {
            var randomXOffset = Random.Range(-5f, 5f);
            randomXOffset /= 10f;
            var sp = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<SplashEffect>(string.Empty);

            sp.transform.SetParent(transform.parent);
            sp.transform.position = position + new Vector3(randomXOffset, 0, 0);
            sp.SetUp(spriteDetail.GetRandomColor(), i);
            SplashEffects.Add(sp);
            // Deactivation removes the effect from the list and this subscription.
            sp.OnDeactivate += SplashObjectDeactivated;
        }
    }
    
    public virtual void CrushEffect(Sprite crushImage, Vector3 position)
    {
        var crushedProduct = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<CrushedProduct>(string.Empty);
        
        crushedProduct.transform.SetParent(transform.parent);
        crushedProduct.transform.position = position;
        crushedProduct.SetUp(crushImage);
        CrushedProducts.Add(crushedProduct);
        crushedProduct.OnDeactivate += CrushedObjectDeactivated;
    }

    private void SplashObjectDeactivated(PoolableObject splashedObject)
    {
        splashedObject.OnDeactivate -= SplashObjectDeactivated;
        // The cast guards against an object that is not a splash, which is then only unsubscribed.
        var sp = splashedObject as SplashEffect;
        if (sp != null)
        {
            SplashEffects.Remove(sp);
        }
    }
    
    private void CrushedObjectDeactivated(PoolableObject crushedObject)
    {
        crushedObject.OnDeactivate -= CrushedObjectDeactivated;
        var cp = crushedObject as CrushedProduct;
        if (cp != null)
        {
            CrushedProducts.Remove(cp);
        }
    }
}
