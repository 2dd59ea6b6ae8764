/*
 * Upgradeable item setup that adds the product's ObjectDetail sprite data.
 */
using GarnoNo.Economy;
using UnityEngine;

public class ProductSetup : UpgradeableItemSetup
{
    [Header("Product Details")]
    public ObjectDetail ObjectDetail;
}
