/*
 * Drives the floor scene through a simulated player and checks the timed bonus, floor unlocking,
 * and camera moves between floors. Each test first seeds saved values with TestWorld.Returning,
 * using keys prefixed int: or string:. It then acts only through Player clicks, flicks and waits,
 * and checks on-screen text, PlayerPrefs, camera state and the currency held by
 * IDUserDataManager.Instance.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FloorTests
{
    private static double Currency => IDUserDataManager.Instance.Currency;

    private static bool BonusLit => Player.Find("BonusButton").GetComponent<Button>().interactable;

    private static bool MarketUp => Player.Find("Market").GetComponent<FloorMarketHandler>().IsPanelUp;

    [Fact]
    public void Bonus()
    {
        TestWorld.Returning(("int:UserLevel", 2), ("int:PressSpeedUpgradeFactory1Key", 1));
        // Polls in half-second steps and stops at 70 seconds of game time, so a button that never
        // lights fails the range check below instead of looping forever.
        while (!BonusLit && Time.time < 70)
        {
            Player.Wait(0.5f);
        }

        Assert.InRange(Time.time, 30, 61);
        Assert.True(Player.Click("BonusButton"));
        TestWorld.OnMain(() => MonoSingleton<FactoryManager>.Instance.SpawnSpecialProduct(false));
        // Polls in 0.1 s steps for at most 200 steps, or 20 seconds, until the popup clone
        // appears.
        for (int i = 0; i < 200 && Player.Find("PopupBonus(Clone)") == null; i++)
        {
            Player.Wait(0.1f);
        }

        Assert.True(Time.timeScale < 1);
        Player.Wait(5);
        // Time is slowed while the popup is up. Five seconds later the test expects a timeScale of
        // 1 and a fixedDeltaTime of 0.02.
        Assert.Equal((1, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        string amount = TestWorld.Text("BonusPopupAmount");
        double before = Currency;
        Assert.True(Player.Click("BonusPopupButton"));
        // The amount shown must equal the currency actually gained, formatted with AbbrivateNum.
        Assert.Equal(amount, (Currency - before).AbbrivateNum());
        Assert.True(Currency > before);
    }

    [Fact]
    public void AtLevelOneTheBonusNeverLights()
    {
        TestWorld.Returning();
        // Fourteen 5-second waits cover 70 seconds, past the 61-second limit checked in Bonus, and
        // the button must stay unlit at each step.
        for (int i = 0; i < 14; i++)
        {
            Player.Wait(5);
            Assert.False(BonusLit);
        }
    }

    [Fact]
    public void UnlockAFloor()
    {
        TestWorld.Returning(("int:UserLevel", 3), ("string:Currency", "5000"));
        Player.Flick(false);
        Player.Wait(1.5f);
        Assert.Equal("$1K", TestWorld.Text("UnlockFloor2Button/Price"));

        double before = Currency;
        Assert.True(Player.Click("UnlockFloor2Button"));
        Player.Wait(3);
        Assert.Equal(1000, before - Currency);
        // The -1 default proves that FruitProduct was written as 0 by the unlock, not merely left
        // missing.
        Assert.Equal(1, PlayerPrefs.GetInt("UnlockedFactories"));
        Assert.Equal(0, PlayerPrefs.GetInt("FruitProduct", -1));
        Assert.True(MarketUp);
        Assert.Equal("Lvl 1", TestWorld.Text("ProductCard(Clone)/Level"));
        Assert.Equal("+100 $", TestWorld.Text("ProductCard(Clone)/Value"));
        Assert.Equal("1.15K", TestWorld.Text("ProductCard(Clone)/Price"));
    }

    [Fact]
    public void UnlockIsRefusedBelowTheLevelAndWithoutTheMoney()
    {
        // 900 is below the 1000 price shown as "$1K", and floor 3 needs level 5, so its button
        // must be absent and the click on floor 2 must return false and leave currency unchanged.
        TestWorld.Returning(("int:UserLevel", 3), ("string:Currency", "900"));
        Assert.StartsWith("Reach Level 5 to unlock", TestWorld.Text("Factory3/UnlockCanvas/UnlockPanel/ReachLevel"));
        Assert.Null(Player.Find("UnlockFloor3Button"));

        Player.Flick(false);
        Player.Wait(1.5f);
        Assert.Equal("$1K", TestWorld.Text("UnlockFloor2Button/Price"));
        double before = Currency;
        Assert.False(Player.Click("UnlockFloor2Button"));
        Player.Wait(3);
        Assert.Equal(before, Currency);
        Assert.Equal(0, PlayerPrefs.GetInt("UnlockedFactories"));
        Assert.False(MarketUp);
    }

    [Fact]
    public void FloorsAndZoom()
    {
        TestWorld.Returning(("int:UnlockedFactories", 2));
        Player.Flick(false);
        Player.Wait(1.5f);
        // After the flick the camera rests at y = 10, and it moves to y = 20 once indicator #3 is
        // clicked.
        Assert.Equal(10, Camera.main.transform.position.y, 0.01);
        Assert.Equal("+100 $", TestWorld.Text("ProductCard(Clone)/Value"));

        Assert.True(Player.Click("FloorIndicator(Clone)#3"));
        Player.Wait(1.5f);
        Assert.Equal(20, Camera.main.transform.position.y, 0.01);
        Assert.Equal("+600 $", TestWorld.Text("ProductCard(Clone)/Value"));

        Assert.True(Player.Click("ZoomButton"));
        Player.Wait(1.5f);
        Assert.Equal(30, Camera.main.orthographicSize);
        Assert.False(MarketUp);

        Assert.True(Player.Click("Floor1ZoomButton"));
        Player.Wait(1.5f);
        Assert.Equal(6.67f, Camera.main.orthographicSize);
        Assert.Equal(0, Camera.main.transform.position.y, 0.01);
        Assert.True(MarketUp);
        Assert.Equal("+20 $", TestWorld.Text("ProductCard(Clone)/Value"));

        Assert.True(Player.Click("ZoomButton"));
        Player.Wait(0.5f);
        Assert.True(Player.Click("FloorIndicator(Clone)#2"));
        // For one second in 0.1 s steps, the camera must stay between y = 0 and 10.01 while
        // Floor2ZoomButton stays disabled.
        for (int i = 0; i < 10; i++)
        {
            Player.Wait(0.1f);
            Assert.InRange(Camera.main.transform.position.y, 0, 10.01);
            Assert.Contains("Floor2ZoomButton disabled", Player.Screen());
        }
    }
}
