/*
 * Checks services around the game: day-numbered analytics events, the developer panel, pooled
 * sound and visual effects. Tests set up the save with TestWorld.Returning or NewPlayer and drive
 * the UI through Player. They then inspect the log, PlayerPrefs, the camera, AudioListener and
 * pooled objects under ObjectPooler. The helpers list pooled SoundObjects, including inactive
 * ones, and the audio types currently playing.
 */
using System;
using System.Linq;
using GarnoNo;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// The current local date as whole days since the Unix epoch, matching how FirstDay is stored.
    /// </summary>
    private static int Today => (int)(DateTime.Now.Date - DateTime.UnixEpoch).TotalDays;

    private static SoundObject[] Sounds() => ObjectPooler.Instance.GetComponentsInChildren<SoundObject>(true);

    private static AudioTypes[] Playing() =>
        Sounds().Where(s => s.gameObject.activeSelf && s.GetComponent<AudioSource>().isPlaying).Select(s => s.AudioType).ToArray();

    [Fact]
    public void AnalyticsReportsActiveProductsAndLevelsWithTheDaySinceTheFirstDay()
    {
        // FirstDay two days ago makes today Day3 in the analytics events. 90 experience plus ten
        // taps reaches level 2, and the second card buys a second active product.
        TestWorld.Returning(("int:FirstDay", Today - 2), ("string:UserExp", "90"), ("string:CurrExp", "90"));
        Assert.True(Player.Hold("ProductCard(Clone)#2", 0.5f));
        TestWorld.Taps(10, 1);

        Assert.Equal("LEVEL 2", TestWorld.Text("LevelText"));
        string log = TestWorld.Log.ToString();
        Assert.Contains("GameAnalytics: design Day3:ActiveProducts:2 2", log);
        Assert.Contains("GameAnalytics: design Day3:Levels:2 2", log);
    }

    [Fact]
    public void AFirstStartCountsAsDayOneSoTheTutorialPurchaseIsReported()
    {
        TestWorld.NewPlayer();
        Assert.True(Player.Click("ContinueButton"));
        Player.Wait(3);
        Assert.True(Player.Hold("ProductCard(Clone)", 2));

        // A fresh start stores today as FirstDay, so the tutorial purchase is reported under Day1.
        Assert.Equal(Today, PlayerPrefs.GetInt("FirstDay"));
        Assert.Contains("GameAnalytics: design Day1:ActiveProducts:1 1", TestWorld.Log.ToString());
    }

    [Fact]
    public void DeveloperPanelAppliesMoneyFloorAndColourOnAWipedSaveAndResetStartsANewGame()
    {
        TestWorld.Returning(("int:UserLevel", 3));
        Assert.True(Player.Set("DevProductDropdown", "2"));
        Assert.True(Player.Set("DevFloorDropdown", "2"));
        Assert.True(Player.Set("DevMoneyInput", "5000"));
        Assert.True(Player.Set("DevNoAdsToggle", "on"));
        Assert.True(Player.Set("DevColorToggle", "on"));
        Assert.True(Player.Set("DevColorInput", "#FF0000"));
        Assert.True(Player.Click("DevColorSaveButton"));
        // Applying the panel wipes the save: money is the typed 5000 and the level drops to 1. The
        // second floor puts the camera at y = 10, and the saved colour turns the background red.
        Assert.True(Player.Click("DevApplyButton"));
        Player.Wait(3);

        Assert.Equal("5K", TestWorld.Text("CurrencyText"));
        Assert.Equal("LEVEL 1", TestWorld.Text("LevelText"));
        Assert.Equal(10f, Camera.main.transform.position.y, 3);
        Assert.Equal(Color.red, Camera.main.backgroundColor);
        Assert.Equal(59, PlayerPrefs.GetInt("DevModeGroupKey"));
        Assert.Equal(1, PlayerPrefs.GetInt("DevModeNoAdsKey"));

        Assert.True(Player.Set("DevMoneyInput", "7000"));
        // The field is typed into and then emptied. With no money entered, Apply gives 200 instead
        // of 7000.
        Assert.True(Player.Set("DevMoneyInput", ""));
        Assert.True(Player.Click("DevApplyButton"));
        Player.Wait(3);
        Assert.Equal("200", TestWorld.Text("CurrencyText"));

        // Reset starts a new game: 100 money and the welcome speech again.
        Assert.True(Player.Click("DevResetButton"));
        Player.Wait(3);
        Assert.Equal("100", TestWorld.Text("CurrencyText"));
        Assert.StartsWith("Welcome", TestWorld.Text("WelcomeScreen/Speech/Message"));
    }

    [Fact]
    public void SoundPlaysThroughPooledObjectsAndMuteSilencesAllAcrossARestart()
    {
        TestWorld.Returning();
        Player.Wait(10);
        Assert.Contains(AudioTypes.Factory1, Playing());
        Assert.Contains(AudioTypes.Outside, Playing());

        Assert.True(Player.Click("SettingsButton"));
        // Opening settings plays a popup sound on a pooled object, which deactivates within a
        // second. The pool size is recorded to show that the next sound reuses an object instead
        // of adding one.
        SoundObject popup = Sounds().Single(s => s.gameObject.activeSelf && s.AudioType == AudioTypes.Popup);
        int pooled = Sounds().Length;
        Player.Wait(1);
        Assert.False(popup.gameObject.activeSelf);

        Assert.True(Player.Click("SettingsSoundButton"));
        Assert.Contains(AudioTypes.ButtonClick, Playing());
        Assert.Equal(pooled, Sounds().Length);
        // Muting sets the global listener volume to 0 and saves soundSetting 1, which still
        // applies after a restart.
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("soundSetting"));

        TestWorld.Restart();
        Assert.Equal(0f, AudioListener.volume);
    }

    [Fact]
    public void EffectsFollowACrushAndSlideOffGearsTurnWithTheBeltAndAnExplosionShakesTheFloor()
    {
        // Hamburger and Dynamite are bought at level 0, so crushes and explosions both occur.
        TestWorld.Returning(("int:EggProduct", -1), ("int:HamburgerProduct", 0), ("int:DynamiteProduct", 0));
        Transform floor = Player.Find("Factory1/Container").transform;
        Transform gear = Player.Find("Factory1/Container/ProductionLine/Gear1").transform;
        SurfaceEffector2D belt = floor.GetComponentInChildren<SurfaceEffector2D>();
        CrushedProduct piece = null;
        bool particle = false, splash = false, gearStopped = false, shaken = false;
        // Runs until a crushed piece, a crush particle, a splash, a gear standing still with belt
        // speed 0, and a shifted floor have all been seen, for at most 1200 frames.
        for (int frame = 0; frame < 1200 && !(piece != null && particle && splash && gearStopped && shaken); frame++)
        {
            if (frame % 40 == 0)
            {
                Player.Tap();
            }

            float angle = gear.eulerAngles.z;
            Player.Frame();
            // The gear counts as stopped only in a frame where its angle is unchanged and the belt
            // effector's speed is 0.
            gearStopped |= gear.eulerAngles.z == angle && belt.speed == 0;
            particle |= Player.Find("HamburgerCrush1(Clone)") != null;
            splash |= Player.Find("SplashParticle")?.GetComponent<ParticleSystem>().isPlaying == true;
            piece ??= floor.GetComponentInChildren<CrushedProduct>();
            shaken |= floor.localPosition != Vector3.zero;
        }

        Assert.True(piece != null && particle && splash && gearStopped && shaken);
        // After 12 s the belt turns again. The piece has slid past x = 6 and been deactivated, the
        // effects are gone, and the floor is back at its origin.
        Player.Wait(12);
        float turned = gear.eulerAngles.z;
        Player.Wait(0.1f);
        Assert.NotEqual(turned, gear.eulerAngles.z);
        Assert.False(piece.gameObject.activeSelf);
        Assert.True(piece.transform.position.x > 6);
        Assert.Empty(floor.GetComponentsInChildren<SplashEffect>());
        Assert.Null(Player.Find("HamburgerCrush1(Clone)"));
        Assert.Null(Player.Find("SplashParticle"));
        Assert.Equal(Vector3.zero, floor.localPosition);
    }
}
