/*
 * Asset wrapping the list of ProductDetail entries for a product.
 */
using GarnoNo;
using System.Collections.Generic;
using UnityEngine;

public class ObjectDetail : ScriptableObject
{
    [Header("Product Details")]
    public List<ProductDetail> SpriteDetails;
}
