/*
 * Checks the settings panel, ad placement and remote configuration by reading the log and the
 * manager singletons. Count counts literal occurrences of a log line, so ad expectations are exact
 * totals across a test, restarts included. Collect opens the collect popup, takes the plain reward
 * and waits, which is where interstitials can appear.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsAndAdsTests
{
    private static int Interstitials => Count("interstitial INTERSTITIAL_AD_UNIT_ID shown");

    /// <summary>
    /// Regex.Escape makes the line match literally. Matches do not overlap.
    /// </summary>
    private static int Count(string line)
    {
        return Regex.Matches(TestWorld.Log.ToString(), Regex.Escape(line)).Count;
    }

    private static void Collect()
    {
        Assert.True(Player.Click("CollectButton"));
        Player.Wait(1);
        Assert.True(Player.Click("CollectPopupButton"));
        Player.Wait(3);
    }

    [Fact]
    public void SettingsSaveSoundAndHapticsAndTheSocialLinksPayOnce()
    {
        TestWorld.Returning();
        double currency = IDUserDataManager.Instance.Currency;
        Assert.True(Player.Click("SettingsButton"));
        Assert.True(Player.Click("SettingsSoundButton"));
        Assert.True(Player.Click("SettingsHapticButton"));
        Assert.True(Player.Click("SettingsLeaderboardButton"));
        Assert.True(Player.Click("RubyInstagramButton"));
        Assert.True(Player.Click("ZENTETRAInstagramButton"));
        Player.Wait(2);

        // The two Instagram buttons pay 200 each, 400 in all. A second click on the same button
        // pays nothing.
        Assert.Equal(currency + 400, IDUserDataManager.Instance.Currency, 6);
        Assert.Equal((currency + 400).AbbrivateNum(), TestWorld.Text("TopMenu/CurrencyText"));
        Assert.True(Player.Click("RubyInstagramButton"));
        Player.Wait(1);
        Assert.Equal(currency + 400, IDUserDataManager.Instance.Currency, 6);
        string log = TestWorld.Log.ToString();
        Assert.Contains("Social.ShowLeaderboardUI", log);
        Assert.Contains("OpenURL instagram://user?username=examplestudio", log);
        Assert.Contains("OpenURL instagram://user?username=examplepublisher", log);

        Assert.True(Player.Click("SettingsCloseButton"));
        // Sound and haptics were both switched off before the restart and must stay off after it.
        TestWorld.Restart();
        Assert.Equal(0, AudioListener.volume);
        Assert.True(Player.Click("SettingsButton"));
        Assert.False(Player.Find("SettingsHapticButton").GetComponent<Animator>().GetBool("IsActive"));
    }

    [Fact]
    public void AdsShowTheBannerThatTheTestButtonsSwitchAndAnInterstitialAfterCollect()
    {
        TestWorld.Returning(("int:UserLevel", 2), ("string:CollectCurrency", "500"));
        // One banner at start. The test buttons destroy it and create a second one.
        Assert.Equal(1, Count("banner BANNER_AD_UNIT_ID created"));
        Assert.True(Player.Click("BannerOffButton"));
        Assert.Equal(1, Count("banner BANNER_AD_UNIT_ID destroyed"));
        Assert.True(Player.Click("BannerOnButton"));
        Assert.Equal(2, Count("banner BANNER_AD_UNIT_ID created"));

        Collect();
        // At level 2 one collect shows exactly one interstitial.
        Assert.Equal(1, Interstitials);
    }

    [Fact]
    public void RemoteValuesReplaceTheDefaultsAndKeysTheServerLacksKeepThem()
    {
        TestWorld.Returning();
        string path = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid() + ".json");
        // The remote file is found through REMOTE_CONFIG_PATH and read on restart, so all three
        // values replace the defaults.
        File.WriteAllText(path, "{\"ads_interval\": 5, \"offline_earnings_max_seconds\": 60, \"offline_earnings_multiplier\": 2.5}");
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_PATH", path);
        TestWorld.Restart();
        ABManager ab = MonoSingleton<ABManager>.Instance;
        Assert.Equal((5, 60, 2.5), (ab.FirebaseAdsInterval, ab.OfflineEarningsMaxSeconds, ab.OfflineEarningsMultiplier));

        // A file without these keys brings back the defaults 100, 3000 and 1.0.
        File.WriteAllText(path, "{\"group_id\": 67}");
        TestWorld.Restart();
        ab = MonoSingleton<ABManager>.Instance;
        Assert.Equal((100, 3000, 1.0), (ab.FirebaseAdsInterval, ab.OfflineEarningsMaxSeconds, ab.OfflineEarningsMultiplier));
    }

    [Fact]
    public void AnInterstitialShowsAgainOnlyOnceTheIntervalHasPassed()
    {
        TestWorld.Returning(("int:UserLevel", 2), ("string:CollectCurrency", "500"));
        Collect();
        Assert.Equal(1, Interstitials);

        AdsManager ads = MonoSingleton<AdsManager>.Instance;
        // LastIntersShowedTime is in milliseconds. Moving it back by the interval plus one second
        // lets the next collect show an ad, while the collect after that, still inside the
        // interval, does not.
        ads.LastIntersShowedTime -= (ads.InterstitalIntervalSeconds + 1) * 1000.0;
        TestWorld.Taps(5, 1);
        Collect();
        Assert.Equal(2, Interstitials);

        TestWorld.Taps(5, 1);
        Collect();
        Assert.Equal(2, Interstitials);
    }

    [Fact]
    public void NoInterstitialAtLevelOneOrDuringTheTutorial()
    {
        TestWorld.Returning(("string:CollectCurrency", "500"));
        Assert.Equal("LEVEL 1", TestWorld.Text("TopMenu/LevelText"));
        Collect();
        Assert.Equal(0, Interstitials);

        // Level 2 alone would allow an ad. The saved tutorial step and need-tutorial flag must
        // still block it.
        TestWorld.Returning(("int:UserLevel", 2), ("string:CollectCurrency", "500"), ("int:" + TestWorld.TutorialKey("tutorialStepKey"), (int)TutorialStep.HireOperator), ("int:" + TestWorld.TutorialKey("userNeedsTutorialKey"), 1));
        Collect();
        Assert.Equal(0, Interstitials);
    }

    [Fact]
    public void TheUnpaidStoreKeepsTheAdsAndRestoresNothing()
    {
        TestWorld.Returning(("int:UserLevel", 2), ("string:CollectCurrency", "500"));
        Assert.True(Player.Click("SettingsButton"));
        Assert.True(Player.Click("SettingsNoAdsButton"));
        Player.Wait(1);
        Assert.True(Player.Click("SettingsRestoreButton"));
        Player.Wait(1);

        // Buying and restoring fail because the store is unavailable. No loading popup is left,
        // the button stays usable and interstitials keep showing.
        Assert.Contains("removeads unavailable", TestWorld.Log.ToString());
        Assert.Null(Player.Find("PopupLoading(Clone)"));
        Assert.True(Player.Find("SettingsNoAdsButton").GetComponent<Button>().interactable);
        Assert.True(Player.Click("SettingsCloseButton"));
        Collect();
        Assert.Equal(1, Interstitials);

        TestWorld.Restart();
        // Across the restart the log holds two banner creations and no destruction, and the
        // purchase manager still reports ads.
        Assert.Equal(2, Count("banner BANNER_AD_UNIT_ID created"));
        Assert.Equal(0, Count("banner BANNER_AD_UNIT_ID destroyed"));
        Assert.True(MonoSingleton<PurchaseManager>.Instance.HasAds);
    }
}
