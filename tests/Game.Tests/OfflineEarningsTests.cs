/*
 * Checks what a returning player earns while away. The player quits, the saved last-seen time is
 * moved into the past, and the main scene is loaded again. Amounts follow 0.88 × 20 per second
 * away, limited by remote values for a maximum time and a multiplier. Short absences are paid at
 * once. Longer ones go through a popup, and an unclaimed amount is kept as "UnpaidSeconds" for the
 * next launch.
 */
using System;
using System.IO;
using System.Linq;
using GarnoNo;
using UnityEngine;
using Xunit;

public class OfflineEarningsTests
{
    /// <summary>The player quits, stays away the given seconds (the saved last-seen time moved back) and comes back.</summary>
    private static void ComeBackAfter(double seconds, float wait = 3)
    {
        // The timestamp is moved back after the quit and then saved, so the reload reads the
        // shifted time. The scene is then registered and loaded afresh.
        Player.Quit();
        OfflineTimer.Timestamp = DateTime.UtcNow.AddSeconds(-seconds);
        PlayerPrefs.Save();
        Player.Reset();
        Player.Register(MainScene.Name, MainScene.Build);
        Player.Load(MainScene.Name);
        Player.Wait(wait);
    }

    private static double Currency => IDUserDataManager.Instance.Currency;

    [Fact]
    public void OfflineEarnings()
    {
        TestWorld.Returning();
        // 300 s away gives 300 × 0.88 × 20 = 5280, shown as "5.28K". After only 0.5 s the amount
        // is still counting up and the button does not respond.
        ComeBackAfter(300, 0.5f);
        Assert.NotEqual("5.28K", TestWorld.Text("OfflinePopupAmount"));
        Assert.False(Player.Click("OfflinePopupButton"));
        Player.Wait(1);
        Assert.Equal("5.28K", TestWorld.Text("OfflinePopupAmount"));

        double before = Currency;
        Assert.True(Player.Click("OfflinePopupButton"));
        Player.Wait(3);
        // The range allows one extra second of accrual between the shifted timestamp and the
        // reload.
        Assert.InRange(Currency - before, 300 * 0.88 * 20, 301 * 0.88 * 20);
        Assert.Null(Player.Find("PopupOfflineEarnings(Clone)"));
        Assert.Equal(Currency.AbbrivateNum(), TestWorld.Text("CurrencyText"));

        // Pausing schedules three reminders, the third dated five days ahead. Resuming clears all
        // three.
        Player.Pause();
        string[] reminders = TestWorld.Log.ToString().Split('\n').Where(line => line.Contains("Notification scheduled for")).ToArray();
        Assert.Equal(3, reminders.Length);
        Assert.Contains(DateTime.UtcNow.AddDays(5).ToString("yyyy-MM-dd"), reminders[2]);
        Player.Resume();
        Assert.Contains("Notifications cleared: 3", TestWorld.Log.ToString());
    }

    [Fact]
    public void UnderFourMinutesAwayIsPaidWithoutAPopup()
    {
        TestWorld.Returning();
        double before = Currency;
        // 230 s is under the four-minute popup threshold, so the money is credited directly and no
        // unpaid seconds remain.
        ComeBackAfter(230);
        Assert.Null(Player.Find("PopupOfflineEarnings(Clone)"));
        Assert.InRange(Currency - before, 230 * 0.88 * 20, 231 * 0.88 * 20);
        Assert.Equal("0", PlayerPrefs.GetString("UnpaidSeconds"));
    }

    [Fact]
    public void TimeAwayIsCappedAndScaledByTheRemoteValues()
    {
        TestWorld.Returning();
        string remote = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid() + ".json");
        // The remote file caps time away at 600 s and doubles the rate: 600 × 0.88 × 20 × 2 =
        // 21120, shown as "21.12K" although 1000 s passed.
        File.WriteAllText(remote, "{\"offline_earnings_max_seconds\": 600, \"offline_earnings_multiplier\": 2}");
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_PATH", remote);
        ComeBackAfter(1000);
        Assert.Equal("21.12K", TestWorld.Text("OfflinePopupAmount"));

        Assert.True(Player.Click("OfflinePopupButton"));
        IdleBoosterDetails booster = MarketManager.Instance.GetBoosterWithType(BoosterType.OfflineBoost);
        // Moves the offline booster's timestamp back by 200 s plus its TimeAdd. The next 1000 s
        // absence then pays twice as much, 42.24K.
        booster.timestamp = DateTime.UtcNow.AddSeconds(-200 - booster.Setup.TimeAdd);
        ComeBackAfter(1000);
        Assert.Equal("42.24K", TestWorld.Text("OfflinePopupAmount"));
    }

    [Fact]
    public void SecondsLeftUnpaidAtQuitArePaidOnTheNextLaunch()
    {
        TestWorld.Returning();
        // The popup is left unclaimed, so about 300 s are stored as unpaid. The next launch shows
        // the same 5.28K and clears the store once claimed.
        ComeBackAfter(300);
        Assert.Equal(300, double.Parse(PlayerPrefs.GetString("UnpaidSeconds")), 0.5);

        TestWorld.Restart();
        Assert.Equal("5.28K", TestWorld.Text("OfflinePopupAmount"));
        double before = Currency;
        Assert.True(Player.Click("OfflinePopupButton"));
        Assert.InRange(Currency - before, 300 * 0.88 * 20, 301 * 0.88 * 20);
        Assert.Equal("0", PlayerPrefs.GetString("UnpaidSeconds"));
    }
}
