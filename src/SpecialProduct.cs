/*
 * Plays the glow and sparkle particles whenever a special product is enabled. Once the product
 * passes world x 5.6, it is deactivated and FactoryManager is asked for a replacement, with false
 * passed in.
 */
using UnityEngine;
using GarnoNo;

public class SpecialProduct : RGMonoBehaviour
{
    [SerializeField] ParticleSystem glowParticle, sparkleParticle;

    float maxX = 5.6f;

    IdleProduct idleProduct;

    void OnEnable()
    {
        glowParticle.Play();
        sparkleParticle.Play();
    }

    void Start()
    {
        idleProduct = gameObject.GetComponent<IdleProduct>();
    }

    void FixedUpdate()
    {
        if(transform.position.x > maxX)
        {
            idleProduct.Deactivate();
            MonoSingleton<FactoryManager>.Instance.SpawnSpecialProduct(false);
        }
    }
}
