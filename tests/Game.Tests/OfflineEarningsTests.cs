using System;
using System.Collections.Generic;
using System.IO;
using GarnoNo;
using UnityEngine;
using Xunit;

public class OfflineEarningsTests
{
    /// <summary>
    /// The managers the payout reads, on one inactive object (the singletons find it all the same): one bought
    /// product of power 100 on floor 0, its machine upgrades at level 0, no offline booster, and a remote maximum.
    /// </summary>
    private static OfflineEarningsHandler World(int remoteMaxSeconds)
    {
        TestWorld.Fresh();
        string config = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid() + ".json");
        File.WriteAllText(config, "{\"offline_earnings_max_seconds\": " + remoteMaxSeconds + "}");
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_PATH", config);
        PlayerPrefs.SetInt(IDUserDataManager.CUSTOM_FACTORY, 1);

        var managers = new GameObject("Managers");
        managers.SetActive(false);
        managers.AddComponent<FirebaseManager>();
        ABManager ab = managers.AddComponent<ABManager>();
        MarketManager market = managers.AddComponent<MarketManager>();
        GameManager game = managers.AddComponent<GameManager>();
        managers.AddComponent<IDUserDataManager>();

        var product = ScriptableObject.CreateInstance<ProductSetup>();
        product.SaveKey = "Product0";
        product.PowerBaseValue = 100;
        PlayerPrefs.SetInt(product.SaveKey, 0);
        var allProducts = ScriptableObject.CreateInstance<ProductABSetup>();
        allProducts.ProductsForFactory = new List<FactoryProducts>
        {
            new FactoryProducts { ProductsForFactory = new List<IdleProductDetails> { new IdleProductDetails { Setup = product } } }
        };
        var machines = ScriptableObject.CreateInstance<MachineUpgradeABSetup>();
        machines.VersionKey = ab.MachineUpgradeKey;
        var floor = new FactoryMachineUpgrades { Details = new List<IdleMachineDetails>() };
        foreach (MachineUpgradeTypes type in Enum.GetValues(typeof(MachineUpgradeTypes)))
        {
            var machine = ScriptableObject.CreateInstance<MachineUpgradeSetup>();
            machine.SaveKey = type.ToString();
            machine.Type = type;
            floor.Details.Add(new IdleMachineDetails { Setup = machine });
        }
        machines.MachineUpgradeList = new List<FactoryMachineUpgrades> { floor };
        TestWorld.Set(ab, "allProductsSetup", allProducts);
        TestWorld.Set(ab, "machineUpgradeSetups", new List<MachineUpgradeABSetup> { machines });

        var offlineBoost = ScriptableObject.CreateInstance<BoosterSetup>();
        offlineBoost.SaveKey = "OfflineBoost";
        offlineBoost.Type = BoosterType.OfflineBoost;
        market.BoosterList = new ReorderableBoosterList();
        market.BoosterList.List.Add(new IdleBoosterDetails { Setup = offlineBoost });
        TestWorld.Set(game, "settings", ScriptableObject.CreateInstance<GameSettings>());

        // Starting the data manager starts Firebase; the remote values arrive over the next frames.
        TestWorld.OnMain(() => IDUserDataManager.Instance.SyncCurrency());
        Player.Wait(0.1f);
        return managers.AddComponent<OfflineEarningsHandler>();
    }

    [Fact]
    public void TimeAwayIsPaidUpToTheRemoteMaximum()
    {
        OfflineEarningsHandler handler = World(100);
        IDUserDataManager data = IDUserDataManager.Instance;
        double multiplier = GameManager.Instance.Settings.OfflineEarningsFinalMultiplier;

        double before = data.Currency;
        OfflineTimer.Timestamp = DateTime.UtcNow.AddSeconds(-60);
        handler.ShowOfflineEarnings();
        Assert.Equal(60 * multiplier * 100, data.Currency - before, 0);

        before = data.Currency;
        OfflineTimer.Timestamp = DateTime.UtcNow.AddSeconds(-1000);
        handler.ShowOfflineEarnings();
        Assert.Equal(100 * multiplier * 100, data.Currency - before, 0);
        Assert.Equal(data.Currency, data.VisibleCurrency);
    }
}
