/*
 * Drives the product, operator and booster markets through simulated holds, clicks and waits, and
 * checks prices, levels, money, timers and popups against the save. Each test starts with
 * TestWorld.Returning, which takes typed key/value pairs such as "int:UserLevel". It then reads
 * IDUserDataManager.Instance and PlayerPrefs to see what a purchase changed. A card path ending in
 * "#n" names the n-th card of that kind, and the tests expect a 0.2 s hold on an affordable card
 * to buy exactly one level. Stamp and MoneyPerExperience are helpers for the booster tests.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MarketTests
{
    /// <summary>
    /// Builds a booster timestamp string secondsAgo seconds in the past, as the UTC file time (100
    /// ns ticks since 1601) written as a plain integer.
    /// </summary>
    private static string Stamp(int secondsAgo)
    {
        return DateTime.UtcNow.AddSeconds(-secondsAgo).ToFileTimeUtc().ToString();
    }

    /// <summary>Taps the press six times and returns the collect pool gained per experience gained.</summary>
    private static double MoneyPerExperience()
    {
        // Measures money gained in the collect pool per point of experience over six taps.
        // Boosters that scale money or experience change this ratio, while the base values cancel
        // out.
        IDUserDataManager data = IDUserDataManager.Instance;
        double money = data.CollectCurrency;
        double experience = data.UserExp;
        TestWorld.Taps(6, 1);
        Player.Wait(3);
        // Guards the division below: without any experience gained the ratio would be a division
        // by zero.
        Assert.True(data.UserExp > experience);
        return (data.CollectCurrency - money) / (data.UserExp - experience);
    }

    [Fact]
    public void ProductsMarketBuysUpgradesEvolvesAndCompletesProducts()
    {
        // Egg is saved at 9 and Dynamite at 28. The cards show the saved value plus one, so "Lvl
        // 10" and "Lvl 29", and Hamburger (card 2) is not yet bought.
        TestWorld.Returning(("string:Currency", "1000000"), ("int:UserLevel", 4), ("int:EggProduct", 9), ("int:DynamiteProduct", 28));
        IDUserDataManager data = IDUserDataManager.Instance;
        double money = data.Currency;

        // "-" marks an unbought product. Buying it costs 500, shows "Lvl 1" and stores 0 under its
        // save key.
        Assert.Equal("-", TestWorld.Text("ProductCard(Clone)/Level#2"));
        Assert.True(Player.Hold("ProductCard(Clone)#2", 0.2f));
        Assert.Equal(money - 500, data.Currency, 3);
        Assert.Equal("Lvl 1", TestWorld.Text("ProductCard(Clone)/Level#2"));
        Assert.Equal(0, PlayerPrefs.GetInt("HamburgerProduct"));
        bool spawned = false;
        // Polls for up to 40 half-second waits (20 s) until a Hamburger product, matched by its
        // save key, is on the belt.
        for (int i = 0; i < 40 && !spawned; i++)
        {
            Player.Wait(0.5f);
            spawned = Array.Exists(UnityEngine.Object.FindObjectsOfType<IdleProduct>(), p => p.GetProductDetails().Setup.SaveKey == "HamburgerProduct");
        }

        Assert.True(spawned);

        money = data.Currency;
        Assert.Equal("StarEmpty", Player.Find("Progression/Star(Clone)").GetComponent<Image>().sprite.name);
        // The next Egg level costs 50 × 1.15^10 ≈ 202.28, shown as "202".
        Assert.Equal(("202", "+47 $"), (TestWorld.Text("ProductCard(Clone)/Price"), TestWorld.Text("ProductCard(Clone)/Value")));
        Assert.True(Player.Hold("ProductCard(Clone)", 0.2f));
        // One level bought, from Lvl 10 to Lvl 11. The following price is 50 × 1.15^11 ≈ 232.6,
        // shown as "232". Reaching Lvl 11 opens the evolve popup, fills the progression star and
        // raises the value from +47 to +103.
        Assert.Equal(money - 50 * Math.Pow(1.15, 10), data.Currency, 3);
        Assert.Equal("Lvl 11", TestWorld.Text("ProductCard(Clone)/Level"));
        Assert.Equal(("232", "+103 $"), (TestWorld.Text("ProductCard(Clone)/Price"), TestWorld.Text("ProductCard(Clone)/Value")));
        Assert.NotNull(Player.Find("PopupCanvas/PopupProductEvolve(Clone)"));
        Assert.Equal("StarFill", Player.Find("Progression/Star(Clone)").GetComponent<Image>().sprite.name);

        money = data.Currency;
        // Dynamite at Lvl 29 costs 3000 × 1.15^29 for its last level. At Lvl 30 the price text
        // becomes "COMPLETED".
        Assert.True(Player.Hold("ProductCard(Clone)#3", 0.2f));
        Assert.Equal(money - 3000 * Math.Pow(1.15, 29), data.Currency, 3);
        Assert.Equal("COMPLETED", TestWorld.Text("ProductCard(Clone)/Price#3"));
        Assert.Equal("Lvl 30", TestWorld.Text("ProductCard(Clone)/Level#3"));
    }

    [Fact]
    public void OperatorsMarketHiresAManagerWhoCrushesWithoutTaps()
    {
        // Starts with exactly 570, which the four operator upgrades below spend down to zero
        // (checked after the loop).
        TestWorld.Returning(("string:Currency", "570"));
        IDUserDataManager data = IDUserDataManager.Instance;
        double money = data.Currency;
        // The operators tab shows a notification until it is opened, and it stays gone after
        // switching tabs.
        Assert.NotNull(Player.Find("OperatorsTab/Notification"));
        Assert.True(Player.Click("OperatorsTab"));
        Assert.Null(Player.Find("OperatorsTab/Notification"));
        Assert.Equal("Hire Manager", TestWorld.Text("OperatorCard(Clone)/Header"));
        Assert.Null(Player.Find("OperatorIcon/OperatorLevel"));
        // With no manager and no taps, ten seconds add nothing to the collect pool.
        Player.Wait(10);
        Assert.Equal("0", TestWorld.Text("CollectButton/CollectText"));

        float pressSize = Player.Find("Press/Body/TopCrusher").transform.localScale.x;
        string[] headers = { "Press Speed", "Press Size", "Belt Speed", "Production" };
        // Holds each of the four operator cards once. Each one is expected to show its upgrade
        // header and reach level 2.
        for (int i = 1; i <= 4; i++)
        {
            Assert.True(Player.Hold("OperatorCard(Clone)#" + i, 0.2f));
            Assert.Equal(headers[i - 1], TestWorld.Text("OperatorCard(Clone)/Header#" + i));
            Assert.Equal("L 2", TestWorld.Text("OperatorCard(Clone)/Level#" + i));
        }

        Assert.Equal(money - 570, data.Currency, 3);
        Assert.Equal("L2", TestWorld.Text("OperatorIcon/OperatorLevel"));
        // The Press Size upgrade enlarges the top crusher, so its x scale grows past the value
        // read before hiring.
        Assert.True(Player.Find("Press/Body/TopCrusher").transform.localScale.x > pressSize);
        Player.Wait(10);
        // Once hired, the manager fills the pool during ten seconds without any taps.
        Assert.NotEqual("0", TestWorld.Text("CollectButton/CollectText"));
        Assert.True(Player.Click("ProductsTab"));
        Assert.Null(Player.Find("OperatorsTab/Notification"));
    }

    [Fact]
    public void BoostersDoubleMoneyAndExperienceAndSurviveARestart()
    {
        TestWorld.Returning(("int:UserLevel", 5));
        Assert.True(Player.Click("FrenzyTab"));
        Assert.True(Player.Click("BoosterCard(Clone)/ReadyButton#2"));
        Player.Wait(3);
        Assert.NotNull(Player.Find("WorkFasterIcon"));
        // Experience is 0.3 of money earned, so the base ratio is 1 / 0.3. The WorkFaster booster
        // doubles money: 2 × 20 / (0.3 × 20) ≈ 6.667.
        Assert.Equal(2 * 20 / (0.3 * 20), MoneyPerExperience(), 6);

        // The booster must outlive a restart: its icon is back, and the card shows between 4:00
        // and 4:59 left.
        TestWorld.Restart();
        Assert.NotNull(Player.Find("WorkFasterIcon"));
        Assert.True(Player.Click("FrenzyTab"));
        Assert.StartsWith("04:", TestWorld.Text("BoosterCard(Clone)/TimeLeft#2"));
        Assert.True(Player.Click("BoosterCard(Clone)/ReadyButton#3"));
        Player.Wait(3);
        Assert.NotNull(Player.Find("LevelFasterIcon"));
        // With LevelFaster also active, experience doubles too, so the ratio returns to 2 × 20 /
        // (2 × 0.3 × 20) ≈ 3.333.
        Assert.Equal(2 * 20 / (2 * 0.3 * 20), MoneyPerExperience(), 6);
    }

    [Fact]
    public void AMachineUpgradeFromLevelThreeAsksForAReviewAtMostOnceIn200Seconds()
    {
        // Level 2 with 175 experience sits close enough to level 3 that six taps reach it.
        TestWorld.Returning(("int:UserLevel", 2), ("string:UserExp", "175"), ("string:CurrExp", "175"), ("string:Currency", "100000"));
        Assert.True(Player.Click("OperatorsTab"));
        // Waits 200 s before the first upgrade so the spacing rule cannot hold back the review
        // popup. At level 2 the popup still stays away.
        Player.Wait(200);
        Assert.True(Player.Hold("OperatorCard(Clone)#2", 0.2f));
        Assert.Null(Player.Find("RatePopupButton"));

        TestWorld.Taps(6, 1);
        Assert.Equal("LEVEL 3", TestWorld.Text("LevelText"));
        // The first upgrade at level 3 asks for a review, and the popup is closed through its
        // close button.
        Assert.True(Player.Hold("OperatorCard(Clone)#2", 0.2f));
        Assert.True(Player.Click("RatePopupCloseButton"));
        // 100 s later another upgrade asks nothing. After 101 s more (201 s in all) the popup
        // returns.
        Player.Wait(100);
        Assert.True(Player.Hold("OperatorCard(Clone)#2", 0.2f));
        Assert.Null(Player.Find("RatePopupButton"));
        Player.Wait(101);
        Assert.True(Player.Hold("OperatorCard(Clone)#2", 0.2f));
        Assert.NotNull(Player.Find("RatePopupButton"));
    }

    [Fact]
    public void ABoosterClickedWhileActiveAddsItsTimeAndOnceExpiredStartsAnew()
    {
        // WorkFaster started 100 s ago and LevelFaster 400 s ago. The expected values imply a
        // five-minute duration: about 3:1x left and a fill near 200 / 300, while LevelFaster has
        // run out at 00:00 with no icon.
        TestWorld.Returning(("string:BoosterStampWorkFasterBooster", Stamp(100)), ("string:BoosterStampLevelFasterBooster", Stamp(400)));
        Assert.True(Player.Click("FrenzyTab"));
        Assert.StartsWith("03:1", TestWorld.Text("BoosterCard(Clone)/TimeLeft#2"));
        Assert.InRange(Player.Find("WorkFasterIcon/Fill").GetComponent<Image>().fillAmount, 0.6f, 0.67f);
        Assert.Equal("00:00", TestWorld.Text("BoosterCard(Clone)/TimeLeft#3"));
        Assert.Null(Player.Find("LevelFasterIcon"));

        // Clicking an active booster adds another five minutes, so 3:1x becomes 8:1x and the fill
        // is clamped at 1. The expired LevelFaster starts anew at 4:5x after the 3 s wait.
        Assert.True(Player.Click("BoosterCard(Clone)/ActiveButton#2"));
        Player.Wait(3);
        Assert.True(Player.Click("BoosterCard(Clone)/ReadyButton#3"));
        Player.Wait(3);
        Assert.StartsWith("08:1", TestWorld.Text("BoosterCard(Clone)/TimeLeft#2"));
        Assert.Equal(1f, Player.Find("WorkFasterIcon/Fill").GetComponent<Image>().fillAmount);
        Assert.StartsWith("04:5", TestWorld.Text("BoosterCard(Clone)/TimeLeft#3"));
        Assert.NotNull(Player.Find("LevelFasterIcon"));
    }

    [Fact]
    public void ALevelLockedOrCompletedCardChargesNothingUntilTheLevelIsReached()
    {
        // Egg is saved at 4 (Lvl 5) but needs level 3, and Hamburger is saved at 29 (Lvl 30, the
        // last level). One-second holds on both must leave money and saved levels unchanged.
        TestWorld.Returning(("int:UserLevel", 2), ("string:UserExp", "175"), ("string:CurrExp", "175"), ("int:EggProduct", 4), ("int:HamburgerProduct", 29), ("string:Currency", "100000"));
        IDUserDataManager data = IDUserDataManager.Instance;
        double money = data.Currency;
        Assert.Equal("REQUIRED LEVEL 3", TestWorld.Text("ProductCard(Clone)/Price"));
        Assert.Equal("COMPLETED", TestWorld.Text("ProductCard(Clone)/Price#2"));
        Assert.True(Player.Hold("ProductCard(Clone)", 1));
        Assert.True(Player.Hold("ProductCard(Clone)#2", 1));
        Assert.Equal(money, data.Currency);
        Assert.Equal(("Lvl 5", 4), (TestWorld.Text("ProductCard(Clone)/Level"), PlayerPrefs.GetInt("EggProduct")));
        Assert.Equal(("Lvl 30", 29), (TestWorld.Text("ProductCard(Clone)/Level#2"), PlayerPrefs.GetInt("HamburgerProduct")));

        // Taps at most ten times, stopping as soon as the level text leaves LEVEL 2.
        for (int i = 0; i < 10 && TestWorld.Text("LevelText") == "LEVEL 2"; i++)
        {
            TestWorld.Taps(1, 1);
        }

        Assert.Equal("LEVEL 3", TestWorld.Text("LevelText"));
        // Once level 3 is reached, the Egg price becomes 50 × 1.15^5 ≈ 100.6, shown as "100", and
        // one hold buys Lvl 6.
        Assert.Equal("100", TestWorld.Text("ProductCard(Clone)/Price"));
        Assert.True(Player.Hold("ProductCard(Clone)", 0.2f));
        Assert.Equal(money - 50 * Math.Pow(1.15, 5), data.Currency, 3);
        Assert.Equal("Lvl 6", TestWorld.Text("ProductCard(Clone)/Level"));
    }
}
