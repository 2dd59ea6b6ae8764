using UnityEngine;
using Xunit;

public class UpgradeableItemTests
{
    [Fact]
    public void AProductIsBoughtThenUpgradedUntilItsLastLevel()
    {
        TestWorld.Fresh();
        var setup = ScriptableObject.CreateInstance<ProductSetup>();
        setup.SaveKey = "Product0";
        setup.StartLevel = -1;
        setup.MaxLevel = 5;
        setup.PriceBaseValue = 100;
        setup.PriceGrowth = 2;
        setup.PowerBaseValue = 10;
        setup.PowerGrowth = 1.5;
        setup.PowerMultiplierLevels.AddRange(new[] { 2, 4 });
        setup.PowerMultiplier = 3;
        var product = new IdleProductDetails { Setup = setup };

        Assert.Equal(-1, product.CurrentLevel);
        Assert.Equal(100, product.GetCurrentPrice());

        product.ResetLevel();
        Assert.Equal(0, product.CurrentLevel);
        Assert.Equal(200, product.GetCurrentPrice());
        Assert.Equal(10, product.GetCurrentPower());
        Assert.Equal(0, product.GetTargetPowerMultiplierIndex());

        product.IncreaseLevel();
        product.IncreaseLevel();
        Assert.Equal(800, product.GetCurrentPrice());
        Assert.Equal(10 * 1.5 * 1.5 * 3, product.GetCurrentPower(), 6);
        Assert.Equal(1, product.GetTargetPowerMultiplierIndex());
        Assert.False(product.IsCompleted());

        product.IncreaseLevel();
        product.IncreaseLevel();
        product.IncreaseLevel();
        Assert.Equal(4, product.CurrentLevel);
        Assert.True(product.IsCompleted());
        Assert.Equal(2, product.GetTargetPowerMultiplierIndex());
        Assert.Equal(10 * System.Math.Pow(1.5, 4) * 9, product.GetCurrentPower(), 6);

        Assert.Equal(4, new IdleProductDetails { Setup = setup }.CurrentLevel);
    }
}
