/*
 * Plays through a new or returning player's main flows: first start, tutorial, crushing,
 * collecting, levelling up, explosions and a multiplied collect. Each test drives the scene with
 * taps, holds, clicks and single frames through Player and TestWorld. It then checks the visible
 * texts, the IDUserDataManager totals and the log written by the stubbed services. Experience is
 * expected to be 0.3 of the money a crush puts in the pool, and several checks build on that
 * ratio.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GarnoNo;
using UnityEngine;
using Xunit;

public class PlayTests
{
    private static TutorialStep Step => TutorialManager.CurrentTutorialStep;

    /// <summary>
    /// Taps once at a time, at most 30 times, until the named object exists. The caller asserts on
    /// it afterwards.
    /// </summary>
    private static void TapUntilShown(string name)
    {
        for (int i = 0; i < 30 && Player.Find(name) == null; i++)
        {
            TestWorld.Taps(1, 1);
        }
    }

    [Fact]
    public void Start()
    {
        TestWorld.NewPlayer();

        // A new player starts with 100 money at level 1. The three product cards cost 50, 500 and
        // 3K and pay +20, +60 and +250 per product.
        Assert.Equal("100", TestWorld.Text("TopMenu/CurrencyText"));
        Assert.Equal("LEVEL 1", TestWorld.Text("TopMenu/LevelText"));
        Assert.Equal(new[] { "50", "500", "3K" }, new[] { 1, 2, 3 }.Select(n => TestWorld.Text("ProductCard(Clone)/Price#" + n)));
        Assert.Equal(new[] { "+20 $", "+60 $", "+250 $" }, new[] { 1, 2, 3 }.Select(n => TestWorld.Text("ProductCard(Clone)/Value#" + n)));
        Assert.Equal("-", TestWorld.Text("ProductCard(Clone)/Level"));
        string log = TestWorld.Log.ToString();
        Assert.Contains("banner BANNER_AD_UNIT_ID created", log);
        Assert.Contains("GameAnalytics: initialised", log);
        Assert.Contains("Facebook: app activated", log);
        Assert.True(Facebook.Unity.FB.IsInitialized);
        // 100 is the default ads interval, the same value restored when remote config lacks the
        // key.
        Assert.Equal(100, MonoSingleton<ABManager>.Instance.FirebaseAdsInterval);
    }

    [Fact]
    public void Tutorial()
    {
        TestWorld.NewPlayer();
        // Before the welcome text is continued, none of these buttons respond; the || stops at the
        // first one that does.
        Assert.False(Player.Click("CollectButton") || Player.Click("OperatorsTab") || Player.Click("FrenzyTab") || Player.Click("SettingsButton"));
        Player.Wait(1);
        Assert.True(Player.Click("ContinueButton"));
        Player.Wait(3);
        Assert.True(Player.Hold("ProductCard(Clone)", 0.2f));
        Player.Wait(6);
        // During the tutorial the game is paused with timeScale 0 until the collect button has
        // been tapped into view.
        Assert.Equal(0, Time.timeScale);
        TapUntilShown("CollectScreen/CollectButton");
        Assert.True(Player.Click("CollectButton"));
        Player.Wait(2);
        Assert.True(Player.Click("CollectPopupButton"));
        Player.Wait(3);
        Assert.Equal(TutorialStep.HireOperator, Step);

        // The tutorial step survives a restart. The operators tab stays locked, and the first
        // manager is free.
        TestWorld.Restart();
        Assert.False(Player.Click("OperatorsTab"));
        TapUntilShown("OperatorCard(Clone)");
        Assert.Equal("FREE", TestWorld.Text("OperatorCard(Clone)/Price"));
        Assert.True(Player.Hold("OperatorCard(Clone)", 0.2f));
        Assert.Equal(TutorialStep.Frenzy, Step);
        Player.Wait(11);
        Assert.True(Player.Click("BoosterCard(Clone)/ReadyButton"));
        Player.Wait(3);
        Assert.Equal(TutorialStep.UpperFloors, Step);
        Assert.True(Player.Click("BoosterCard(Clone)/ReadyButton#2"));
        Assert.True(Player.Click("CollectButton"));
        Player.Wait(1);
        // During the tutorial none of the x2, x3 or x4 collect buttons can be clicked, only the
        // plain one.
        Assert.DoesNotContain(new[] { 2, 3, 4 }, m => Player.Click("CollectPopupX" + m + "Button"));
        Assert.True(Player.Click("CollectPopupButton"));
        // Moves the ManagerFrenzy booster's timestamp 31 s back before waiting. The flick then
        // ends the tutorial and reveals settings, zoom and the floor indicator.
        MonoSingleton<MarketManager>.Instance.GetBoosterWithType(BoosterType.ManagerFrenzy).timestamp = DateTime.UtcNow.AddSeconds(-31);
        Player.Wait(23);
        Player.Flick(false);
        Player.Wait(2);
        Assert.Equal(TutorialStep.Finished, Step);
        Assert.NotNull(Player.Find("SettingsButton"));
        Assert.NotNull(Player.Find("ZoomButton"));
        Assert.NotNull(Player.Find("FloorIndicator(Clone)"));
    }

    [Fact]
    public void CrushForMoneyAndExperience()
    {
        TestWorld.Returning();
        Factory floor = MonoSingleton<FactoryManager>.Instance.ActiveFactory;
        // Products spawn and ride the belt for 30 s, but without taps nothing reaches the collect
        // pool.
        Player.Wait(30);
        Assert.InRange(floor.SpawnedProducts.Count, 1, 6);
        Assert.Equal("0", TestWorld.Text("CollectButton/CollectText"));

        TestWorld.Taps(5, 2);
        double pool = IDUserDataManager.Instance.CollectCurrency;
        Assert.True(pool >= 40);
        // Experience equals 0.3 × the money crushed into the pool.
        Assert.Equal(pool * 0.3, IDUserDataManager.Instance.UserExp, 6);
        Assert.Equal(pool.AbbrivateNum(), TestWorld.Text("CollectButton/CollectText"));
    }

    [Fact]
    public void Collect()
    {
        TestWorld.Returning(("string:CollectCurrency", "500"));
        double currency = IDUserDataManager.Instance.Currency;
        Assert.True(Player.Click("CollectButton"));
        Player.Wait(1);
        Assert.True(Player.Click("CollectPopupButton"));
        Player.Wait(4);
        // Collecting 500 shows 1.5K, so the starting balance is 1000.
        Assert.Equal("1.5K", TestWorld.Text("TopMenu/CurrencyText"));
        Assert.Equal("0", TestWorld.Text("CollectButton/CollectText"));
        Assert.Equal(currency + 500, IDUserDataManager.Instance.Currency, 6);

        TestWorld.Taps(3, 2);
        double pool = IDUserDataManager.Instance.CollectCurrency;
        Assert.True(Player.Click("CollectButton"));
        Player.Wait(1);
        // Single throws unless exactly one of the x2, x3 or x4 buttons is shown. The chosen
        // multiple of the pool is what gets credited.
        int multiplier = new[] { 2, 3, 4 }.Single(m => Player.Find("CollectPopupX" + m + "Button") != null);
        Assert.True(Player.Click("CollectPopupX" + multiplier + "Button"));
        Player.Wait(4);
        Assert.Equal(currency + 500 + pool * multiplier, IDUserDataManager.Instance.Currency, 3);

        // Under a German culture, where the decimal separator is a comma, the saved "2.5" must
        // still read as 2.5. The finally block resets the culture even if an assertion fails.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            TestWorld.Returning(("string:CollectCurrency", "2.5"));
            Assert.Equal(2.5, IDUserDataManager.Instance.CollectCurrency);
            Assert.True(Player.Click("CollectButton"));
            Player.Wait(1);
            Assert.True(Player.Click("CollectPopupButton"));
            Player.Wait(4);
        }
        finally
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        TestWorld.Restart();
        // The second Returning started over at 1000, so only the 2.5 is added. The range leaves
        // room for anything crushed during the waits.
        Assert.InRange(IDUserDataManager.Instance.Currency, 1002.5, 1003);
    }

    [Fact]
    public void LevelUp()
    {
        // 95 experience is close enough to level 2 that the taps reach it. The level-up reports
        // analytics and a leaderboard score.
        TestWorld.Returning(("string:UserExp", "95"), ("string:CurrExp", "95"));
        TestWorld.Taps(3, 2);
        double currency = IDUserDataManager.Instance.Currency;
        Assert.Equal("LEVEL 2", TestWorld.Text("TopMenu/LevelText"));
        Assert.Contains("Day1:Levels:2", TestWorld.Log.ToString());
        Assert.Contains("Social.ReportScore 2", TestWorld.Log.ToString());

        // Calls the level-up button handler through TestWorld.OnMain rather than clicking. The
        // popup offers level 3, and accepting it pays 850 × 1.4 = 1190.
        TestWorld.OnMain(() => Player.Find("TopMenu").GetComponent<TopMenuHandler>().OnLevelUpButtonTap());
        Player.Wait(1);
        Assert.Equal("3", TestWorld.Text("LevelUpPopupLevel"));
        Assert.True(Player.Click("LevelUpPopupButton"));
        Player.Wait(4);
        Assert.Equal("LEVEL 3", TestWorld.Text("TopMenu/LevelText"));
        Assert.Equal(currency + 850 * 1.4, IDUserDataManager.Instance.Currency, 3);
    }

    /// <summary>Egg and Dynamite on a crowded belt (production at its last level), a tap every 40 frames.</summary>
    [Fact]
    public void AnExplosionCrushesAndPaysTheNeighboursInRangeAndTheBeltStopsOnlyWhileAProductIsStuck()
    {
        TestWorld.Returning(("int:UserLevel", 10), ("int:DynamiteProduct", 0), ("int:ProductionUpgradeFactory1Key", 19));
        Factory floor = MonoSingleton<FactoryManager>.Instance.ActiveFactory;
        Transform belt = Player.Find("ProductionLine/TopLine").transform;
        int eggsBlown = 0;
        // Each frame snapshots product positions and stuck products before the tap or frame, then
        // compares after it. A tap comes every 40th frame, and at most 1199 frames run.
        for (int frame = 1; frame < 1200; frame++)
        {
            Dictionary<IdleProduct, float> before = floor.SpawnedProducts.ToDictionary(p => p, p => p.transform.position.x);
            List<IdleProduct> stuck = before.Keys.Where(p => !p.CanMove).ToList();
            IdleProduct dynamite = stuck.FirstOrDefault(p => p.ProductDetail.HasExplosion);
            double exp = IDUserDataManager.Instance.UserExp;
            float beltX = belt.position.x;
            if (frame % 40 == 0)
            {
                Player.Tap();
            }
            else
            {
                Player.Frame();
            }

            // While every stuck product is still active and stuck, the belt must not move during
            // that frame.
            if (stuck.Count > 0 && stuck.All(p => p.gameObject.activeSelf && !p.CanMove))
            {
                Assert.Equal(beltX, belt.position.x);
            }

            // A product counts as gone if it was left of x = 8 and was then deactivated or jumped
            // more than one unit.
            List<IdleProduct> gone = before.Keys.Where(p => before[p] < 8 && (!p.gameObject.activeSelf || Math.Abs(p.transform.position.x - before[p]) > 1)).ToList();
            if (dynamite != null && gone.Contains(dynamite))
            {
                // When a stuck dynamite goes, every moving product within 2.5 of it must go too.
                // Products farther than 3.2 from every stuck product must stay. Distances between
                // 2.5 and 3.2 are left unchecked.
                Assert.All(before.Keys.Where(p => !stuck.Contains(p) && Math.Abs(before[p] - before[dynamite]) < 2.5f), p => Assert.Contains(p, gone));
                Assert.All(before.Keys.Where(p => before[p] < 8 && stuck.All(s => Math.Abs(before[p] - before[s]) > 3.2f)), p => Assert.DoesNotContain(p, gone));
                // Experience gained that frame equals 0.3 × the summed current power of all gone
                // products.
                Assert.Equal(gone.Sum(p => p.GetProductDetails().GetCurrentPower()) * 0.3, IDUserDataManager.Instance.UserExp - exp, 3);
                eggsBlown += gone.Count(p => !stuck.Contains(p) && !p.ProductDetail.HasExplosion);
            }
        }

        Assert.True(eggsBlown >= 2);
        // At the end nothing is stuck, and the belt is still moving half a second later.
        Assert.Equal(0, floor.SpawnedProducts.Count(p => !p.CanMove));
        float beltAtEnd = belt.position.x;
        Player.Wait(0.5f);
        Assert.NotEqual(beltAtEnd, belt.position.x);
    }

    /// <summary>
    /// An egg's money lands in the pool 0.65 s after its crush; the multiplied button is clicked a frame later in
    /// each round, so that in some round the money lands while the video plays.
    /// </summary>
    [Fact]
    public void AMultipliedCollectKeepsInThePoolTheMoneyThatLandsWhileTheVideoPlays()
    {
        // Clicks the multiplied button 30 to 40 frames (0.5 to 0.667 s) after Collect, so that in
        // some round the 0.65 s landing of the egg's money falls inside that window.
        for (int frames = 30; frames <= 40; frames++)
        {
            TestWorld.Returning(("string:CollectCurrency", "500"));
            double wealth = IDUserDataManager.Instance.Currency + 500;
            // Taps every 40th frame until the first crush gives experience, giving up after 599
            // frames.
            for (int i = 1; i < 600 && IDUserDataManager.Instance.UserExp == 0; i++)
            {
                if (i % 40 == 0)
                {
                    Player.Tap();
                }
                else
                {
                    Player.Frame();
                }
            }

            Assert.True(Player.Click("CollectButton"));
            Player.Wait(frames / 60f);
            double pool = IDUserDataManager.Instance.CollectCurrency;
            int multiplier = new[] { 2, 3, 4 }.Single(m => Player.Find("CollectPopupX" + m + "Button") != null);
            Assert.True(Player.Click("CollectPopupX" + multiplier + "Button"));
            Player.Wait(2);
            // Currency plus pool must equal the starting wealth, the egg's 20 counted once, and
            // (multiplier − 1) × the pool read at the click. Money landing after the click stays
            // in the pool and is not multiplied.
            Assert.Equal(wealth + 20 + pool * (multiplier - 1), IDUserDataManager.Instance.Currency + IDUserDataManager.Instance.CollectCurrency, 3);
        }
    }
}
