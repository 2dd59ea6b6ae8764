/*
 * Picks the A/B variant of the product, machine upgrade and factory setups by matching each
 * setup's VersionKey against keys read from a config entry. Ad and offline-earnings values are
 * read through FirebaseManager. A non-zero CustomFactory value saved in PlayerPrefs overrides the
 * product variant with allProductsSetup.
 */
using GarnoNo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ABManager : MonoSingleton<ABManager>
{
    [SerializeField] private List<ProductABSetup> productSetups;
    [SerializeField] private List<MachineUpgradeABSetup> machineUpgradeSetups;
    [SerializeField] private List<FactorySetup> factorySetups;

    [SerializeField] private ProductABSetup allProductsSetup;

    /// <summary>
    /// Each access re-reads a fixed element of the GROUP_CONFIG sequence; ElementAt throws if the
    /// sequence has too few entries.
    /// </summary>
    public ConfigDetails FirebaseConfigDetails => Constants.FirebaseKeys.GROUP_CONFIG.ElementAt(58);

    public int FirebaseAdsInterval
    {
        get
        {
            var resultVal = Constants.FirebaseKeys.ADS_DEFAULT;

            var _firebaseManager = MonoSingleton<FirebaseManager>.Instance;

            if (_firebaseManager != null)
            {
                resultVal = MonoSingleton<FirebaseManager>.Instance.GetAdsInterval();
            }

            return resultVal;
        }
    }

    public string ProductKey => FirebaseConfigDetails.ProductKey;
    public string MachineUpgradeKey => FirebaseConfigDetails.MachineKey;
    public string FactoryKey => FirebaseConfigDetails.FactoryKey;

    public int OfflineEarningsMaxSeconds => MonoSingleton<FirebaseManager>.Instance.GetOfflineEarningsMaxSeconds();
    public double OfflineEarningsMultiplier => MonoSingleton<FirebaseManager>.Instance.GetOfflineEarningsMultiplier();

    /// <summary>
    /// -1 marks the value as not yet read; the getter then caches the PlayerPrefs value, which is 0
    /// when the key is absent.
    /// </summary>
    private int customFactoryNumber = -1;

    public int CustomFactoryNumber
    {
        get
        {
            if (customFactoryNumber == -1)
            {
                customFactoryNumber = PlayerPrefs.GetInt("CustomFactory", 0);
            }

            return customFactoryNumber;
        }
    }

    /// <summary>
    /// Returns null when no product setup's VersionKey matches ProductKey, so callers must handle a
    /// null list.
    /// </summary>
    public List<FactoryProducts> GetProductList()
    {
        if (CustomFactoryNumber != 0)
        {
            return allProductsSetup.ProductsForFactory;
        }

        ProductABSetup _setup = null;

        _setup = productSetups.FirstOrDefault(o => o.VersionKey == ProductKey);

        if (_setup != null)
            return _setup.ProductsForFactory;

        return null;
    }

    /// <summary>
    /// Returns null when no machine upgrade setup's VersionKey matches MachineUpgradeKey.
    /// </summary>
    public List<FactoryMachineUpgrades> GetMachineUpgradeList()
    {
        var _setup = machineUpgradeSetups.FirstOrDefault(o => o.VersionKey == MachineUpgradeKey);

        if (_setup != null)
            return _setup.MachineUpgradeList;

        return null;
    }

    public FactorySetup GetFactorySetup()
    {
        // Returns null when no factory setup has a VersionKey equal to FactoryKey.
        return factorySetups.FirstOrDefault(o => o.VersionKey == FactoryKey);
    }
}
