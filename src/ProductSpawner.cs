/*
 * Tracks one product's turn in the factory's round-robin: HasSpawned marks it as used for this
 * round until Refresh is called. Times are kept in milliseconds, so WaitedTime gives the
 * milliseconds since the last Spawn.
 */
using UnityEngine;

public class ProductSpawner {

    public IdleProductDetails ProductToSpawn;
    public float LastSpawnedTime{ get; set; }

    public float WaitedTime
    {
        get
        {
            return Time.time * 1000.0f - LastSpawnedTime;
        }
    }

    public bool HasSpawned;

    public ProductSpawner(IdleProductDetails productToSpawn)
    {
        ProductToSpawn = productToSpawn;
        HasSpawned = false;
    }

    public void Spawn()
    {
        HasSpawned = true;
        LastSpawnedTime = Time.time * 1000.0f;
    }

    public void Refresh()
    {
        HasSpawned = false;
    }
}
