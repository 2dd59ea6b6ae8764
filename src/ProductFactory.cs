/*
 * Spawns products for one factory floor on a timer. ProductionRoutine waits for the floor's
 * production interval, then waits physics steps until no Product collider is inside this object's
 * trigger, then spawns. Each product enabled on the floor gets a ProductSpawner, and
 * FindProductForQueue serves them in shuffled rounds, so every spawner fires once before any fires
 * again. Listeners of OnProductSpawn and OnSpecialProductSpawn receive the details to spawn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

public class ProductFactory : RGMonoBehaviour
    {
        [HideInInspector] public List<IdleProductDetails> availableProducts;
        [SerializeField] Factory factory;

        List<ProductSpawner> spawners;
        List<IdleProductDetails> productionQueue;

        ProductLineIntervalBoundaries[] boundaries = new ProductLineIntervalBoundaries[3];

        public bool hasActiveProducts;
        bool canSpawn;
        float lastSpawnedTime;

        public UnityAction<IdleProductDetails> OnProductSpawn;
        public UnityAction<IdleProductDetails> OnSpecialProductSpawn;

        void Start()
        {
            spawners = new List<ProductSpawner>();
            availableProducts = new List<IdleProductDetails>();
            canSpawn = true;
            // Creates one spawner per product currently active on this floor. availableProducts is
            // then replaced by the configured list, using entry 0 when a custom factory number is
            // set.
            foreach (IdleProductDetails item in MonoSingleton<MarketManager>.Instance.GetActiveProductsForFloor(factory.FloorNumber))
            {
                InsertNewProduct(item);
            }

            List<FactoryProducts> productConfigurations = MonoSingleton<MarketManager>.Instance.FinalProductList;
            
            if (MonoSingleton<ABManager>.Instance.CustomFactoryNumber != 0)
            {
                availableProducts = productConfigurations.ElementAt(0).ProductsForFactory;
            }
            else
            {
                availableProducts = productConfigurations.ElementAt(factory.FloorNumber).ProductsForFactory;
            }
            spawners.Shuffle();

            StartCoroutine(ProductionRoutine());
        }

        IEnumerator ProductionRoutine()
        {
            while (true)
            {
                // The interval is divided by 60; for example, 120 gives a 2 s wait.
                yield return new WaitForSeconds(MonoSingleton<MarketManager>.Instance.GetProductionInterval(factory.FloorNumber) / 60f);
                // canSpawn is set to true and one physics step passes; OnTriggerStay2D clears it
                // if a product still overlaps, so the loop repeats until the spawn area is clear.
                do
                {
                    canSpawn = true;
                    yield return new WaitForFixedUpdate();
                } while (!canSpawn);
                SpawnIdleProduct();
            }
        }

        void SpawnIdleProduct()
        {
            ProductSpawner spawner = FindProductForQueue();
            if (spawner == null) return;

            spawner.Spawn();
            // Stored in milliseconds, which matches ProductSpawner's clock.
            lastSpawnedTime = Time.time * 1000.0f;

            if (OnProductSpawn != null)
            {
                OnProductSpawn(spawner.ProductToSpawn);
            }
        }

    public void SpawnSpecialProduct(bool isFirstSpawn = true)
    {
        // Records the time in milliseconds; the appear particle plays only when isFirstSpawn is
        // true.
        lastSpawnedTime = Time.time * 1000.0f;

        if (isFirstSpawn)
        {
            ParticleManager.SpecialAppearParticleAt(factory.bonusAppearPos.position);
        }

        if (OnSpecialProductSpawn != null)
        {
            OnSpecialProductSpawn(MonoSingleton<FactoryManager>.Instance.SpecialProductDetails);
        }
    }

        ProductSpawner FindProductForQueue()
        {
            // Takes the first spawner not yet used in this round. When all of them have spawned,
            // every one is reset and reshuffled for a new round. Returns null only if there are no
            // spawners.
            ProductSpawner spawner = spawners.FirstOrDefault(p => p.HasSpawned == false);
            //find spawner is not found, all machines has spawned, cycle now
            if (spawner != null)
            {
                spawner.HasSpawned = true;
            }
            else
            {
                foreach (ProductSpawner p in spawners)
                {
                    p.Refresh();
                }
                spawners.Shuffle();
                spawner = spawners.FirstOrDefault();
            }

            return spawner;
        }

        public void InsertNewProduct(IdleProductDetails spawnDetails)
        {
            hasActiveProducts = true;
            ProductSpawner spawner = new ProductSpawner(spawnDetails);
            spawners.Add(spawner);
        }

        void OnTriggerStay2D(Collider2D collision)
        {
            if(collision.CompareTag("Product"))
            {
                canSpawn = false;
            }
        }

        public void OnPauseShowItems()
        {

        }

        float CalculateRandomPosOnProductLineInterval(ProductLineIntervalBoundaries interval)
        {
            // The bounds are scaled by 100 before Random.Range and divided back afterwards; for
            // example, 0.2 and 0.5 give a value in 20..50, which becomes 0.2..0.5.
            float min = interval.min * 100;
            float max = interval.max * 100;
            return UnityEngine.Random.Range(min, max) / 100;
        }
    }
