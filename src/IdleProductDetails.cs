/*
 * Serializable product type, closing the generic upgradeable item over the product setup.
 */
using GarnoNo.Economy;

[System.Serializable]
public class IdleProductDetails : UpgradeableItem<ProductSetup>
{
}
