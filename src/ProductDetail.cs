/*
 * Serializable data describing a product's sprites, effects, crush settings and sounds, with
 * helpers to pick a random sprite variant and a random tint.
 */
using GarnoNo;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpriteDetail
{
    public Sprite Image;
    public Gradient Gradient;
    public Sprite CrushedImage;

    /// <summary>
    /// Random.Range(0, 100) on ints yields 0 to 99, so the gradient is sampled from 0.00 to 0.99
    /// and its very end is never chosen.
    /// </summary>
    public Color GetRandomColor()
    {
        return Gradient.Evaluate(Random.Range(0, 100) / 100f);
    }
}

[System.Serializable]
public class ProductDetail
{
    public List<SpriteDetail> SpriteDetails;
    public Sprite MarketItemImage;
    public string PoolKey;

    [Header("Effects")]
    public bool HasParticles;
    public bool HasSplashEffect;
    public bool HasCrushedItem;
    public bool HasExplosion;
    public bool IsSpecialProduct;
    public float explosionRadius;
    public CrushObject Particle;

    [Header("Crush Settings")]
    public ProductCrushType CrushType;
    public int MinusFactor;
    public float LimitCollision;
    public float HorizontalExtendMultiplier;
    public float CrushTime;

    [Header("Sound Settings")]
    public AudioTypes StuckSound;
    public AudioTypes CrushSound;

    public SpriteDetail SelectRandomSprite()
    {
        return SpriteDetails.GetRandom();
    }
}
