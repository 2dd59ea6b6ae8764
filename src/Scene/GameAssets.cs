/*
 * Builds the main scene's data in code when constructed: each Make method creates ScriptableObject
 * assets with CreateInstance, fills them with fixed numbers and stores them in the public fields,
 * so nothing here is read from files. The constructor creates Blank first because the product,
 * upgrade and booster builders assign it to their image slots, and MakeSprite tints it through a
 * gradient. Products holds three floors of three products, machine upgrades come four per floor
 * for three floors, and sounds come as one clip and one mixer group per AudioTypes value.
 */
using System;
using System.Collections.Generic;
using GarnoNo.Economy;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The main scene's data (the ScriptableObject assets), in the plainest values that work.
/// </summary>
public class GameAssets
{
    /// <summary>
    /// Products has one FactoryProducts entry per floor, three products each; AllProducts puts the
    /// same nine setups on a single floor.
    /// </summary>
    public ProductABSetup Products;
    public ProductABSetup AllProducts;
    public MachineUpgradeABSetup MachineUpgrades;
    public FactorySetup Floors;
    public IdleProductDetails SpecialProduct;
    public ReorderableBoosterList Boosters;
    public LevelSettings Level;
    public GameSettings Game;
    public NotificationSettings Notifications;
    public EvilFaceSettings Faces;
    public ReorderableList_AudioClip Clips;
    public ReorderableList_AudioMixerGroup Groups;
    /// <summary>
    /// One shared placeholder used for every image, icon and crushed image the built assets need.
    /// </summary>
    public Sprite Blank;

    /// <summary>
    /// Product power thresholds: each one doubles the power and moves the product to its next look.
    /// </summary>
    private static readonly int[] EvolveLevels = { 10, 25 };

    public GameAssets()
    {
        // Created before any Make call, since the product, upgrade and booster builders all read
        // Blank.
        Blank = new Sprite { name = "Blank" };
        MakeProducts();
        MakeMachineUpgrades();
        MakeFloors();
        MakeSpecialProduct();
        MakeBoosters();
        MakeSettings();
        MakeSounds();
    }

    private void MakeProducts()
    {
        // Arguments: name, floor index, base price, base power, tint, one crush particle per look
        // and a crush/stuck sound pair per look.
        var floor0 = new List<IdleProductDetails>
        {
            MakeProduct("Egg", 0, 50, 20, new Color(1f, 0.85f, 0.3f),
                new[] { CrushObject.Egg1, CrushObject.Egg2, CrushObject.Egg3 },
                new[] { AudioTypes.Egg1Crush, AudioTypes.Egg1Stuck, AudioTypes.Egg2Crush, AudioTypes.Egg2Stuck, AudioTypes.Egg2Crush, AudioTypes.Egg2Stuck },
                splash: true),
            MakeProduct("Hamburger", 0, 500, 60, new Color(0.6f, 0.3f, 0.1f),
                new[] { CrushObject.Hamburger1, CrushObject.Hamburger2, CrushObject.Hamburger4 },
                new[] { AudioTypes.Hamburger1Crush, AudioTypes.Hamburger1Stuck, AudioTypes.Hamburger2Crush, AudioTypes.Hamburger2Stuck, AudioTypes.Hamburger4Crush, AudioTypes.Hamburger4Stuck },
                splash: true, pieces: true),
            MakeProduct("Dynamite", 0, 3000, 250, new Color(0.9f, 0.1f, 0.1f),
                new[] { CrushObject.Explosive1, CrushObject.Explosive2, CrushObject.Explosive3 },
                new[] { AudioTypes.Dynamite1Crush, AudioTypes.Dynamite1Stuck, AudioTypes.Dynamite2Crush, AudioTypes.Dynamite2Stuck, AudioTypes.Dynamite3Crush, AudioTypes.Dynamite3Stuck },
                explosionRadius: 2.5f),
        };
        // These products crush by time, because MakeProduct picks Timed for floor index 1.
        var floor1 = new List<IdleProductDetails>
        {
            MakeProduct("Fruit", 1, 1000, 100, new Color(0.3f, 0.8f, 0.2f),
                new[] { CrushObject.Fruit1, CrushObject.Fruit2, CrushObject.Fruit3 },
                new[] { AudioTypes.Fruit1Crush, AudioTypes.Fruit1Stuck, AudioTypes.Fruit2Crush, AudioTypes.Fruit2Stuck, AudioTypes.Fruit3Crush, AudioTypes.Fruit3Stuck },
                splash: true),
            MakeProduct("Ball", 1, 5000, 400, new Color(1f, 0.5f, 0.1f),
                new[] { CrushObject.Ball1, CrushObject.Ball2, CrushObject.Ball3 },
                new[] { AudioTypes.BasketBall1Crush, AudioTypes.BasketBall1Stuck, AudioTypes.BasketBall2Crush, AudioTypes.BasketBall2Stuck, AudioTypes.BasketBall3Crush, AudioTypes.BasketBall3Stuck },
                pieces: true),
            MakeProduct("Phone", 1, 25000, 1500, new Color(0.2f, 0.2f, 0.25f),
                new[] { CrushObject.Phone1, CrushObject.Phone2, CrushObject.Phone3 },
                new[] { AudioTypes.Phone1Crush, AudioTypes.Phone1Stuck, AudioTypes.Phone2Crush, AudioTypes.Phone2Stuck, AudioTypes.Phone3Crush, AudioTypes.Phone3Stuck },
                pieces: true),
        };
        // Each product's floor argument matches its list, and it sets the crush type and the user
        // levels that unblock upgrades.
        var floor2 = new List<IdleProductDetails>
        {
            MakeProduct("Cake", 2, 10000, 600, new Color(1f, 0.6f, 0.8f),
                new[] { CrushObject.Patisserie1, CrushObject.Patisserie3, CrushObject.Patisserie4 },
                new[] { AudioTypes.Patisserie1Crush, AudioTypes.Patisserie1Stuck, AudioTypes.Patisserie3Crush, AudioTypes.Patisserie3Stuck, AudioTypes.Patisserie4Crush, AudioTypes.Patisserie4Stuck },
                splash: true),
            MakeProduct("Juice", 2, 60000, 2000, new Color(1f, 0.7f, 0f),
                new[] { CrushObject.Juice1, CrushObject.Juice3, CrushObject.Juice4 },
                new[] { AudioTypes.FruitJuice1Crush, AudioTypes.FruitJuice1Stuck, AudioTypes.FruitJuice3Crush, AudioTypes.FruitJuice3Stuck, AudioTypes.FruitJuice4Crush, AudioTypes.FruitJuice4Stuck },
                splash: true),
            MakeProduct("Clock", 2, 250000, 6000, new Color(0.8f, 0.8f, 0.9f),
                new[] { CrushObject.Clock1, CrushObject.Clock2, CrushObject.Clock3 },
                new[] { AudioTypes.AlarmClock1Crush, AudioTypes.AlarmClock1Stuck, AudioTypes.AlarmClock2Crush, AudioTypes.AlarmClock2Stuck, AudioTypes.AlarmClock3Crush, AudioTypes.AlarmClock3Stuck },
                pieces: true),
        };

        Products = ScriptableObject.CreateInstance<ProductABSetup>();
        // A chained assignment: VersionKey is set first and name gets the same string.
        Products.name = Products.VersionKey = "product_2";
        // Entry order gives floors 0, 1 and 2, matching the floor argument each product was built
        // with.
        Products.ProductsForFactory = new List<FactoryProducts>
        {
            new FactoryProducts { ProductsForFactory = floor0 },
            new FactoryProducts { ProductsForFactory = floor1 },
            new FactoryProducts { ProductsForFactory = floor2 },
        };

        // A pinned floor (developer panel) reads only element 0: every product on one line.
        var all = new List<IdleProductDetails>();
        foreach (FactoryProducts floor in Products.ProductsForFactory)
        {
            foreach (IdleProductDetails product in floor.ProductsForFactory)
            {
                // Only the ProductSetup reference is carried over, so both tables share the same
                // setup objects, save keys included, while the wrapping details are new.
                all.Add(new IdleProductDetails { Setup = product.Setup });
            }
        }

        AllProducts = ScriptableObject.CreateInstance<ProductABSetup>();
        AllProducts.name = AllProducts.VersionKey = "all_products";
        // A single floor holding all nine products, in floor order.
        AllProducts.ProductsForFactory = new List<FactoryProducts> { new FactoryProducts { ProductsForFactory = all } };
    }

    /// <summary>
    /// A product with one look per evolution stage. Floor 1's hammer crushes by time; the other
    /// presses squash the product down to its collision limit.
    /// </summary>
    private IdleProductDetails MakeProduct(string name, int floor, double price, double power, Color color,
        CrushObject[] particles, AudioTypes[] sounds, bool splash = false, bool pieces = false, float explosionRadius = 0)
    {
        var looks = ScriptableObject.CreateInstance<ObjectDetail>();
        looks.name = name;
        looks.SpriteDetails = new List<ProductDetail>();
        // One look per particle; the sounds array needs two entries per look, so stage 2 reads
        // sounds[4] as crush and sounds[5] as stuck, and a shorter array throws.
        for (int stage = 0; stage < particles.Length; stage++)
        {
            looks.SpriteDetails.Add(new ProductDetail
            {
                SpriteDetails = new List<SpriteDetail> { MakeSprite(color) },
                MarketItemImage = Blank,
                PoolKey = name,
                HasParticles = true,
                HasSplashEffect = splash,
                HasCrushedItem = pieces,
                HasExplosion = explosionRadius > 0,
                explosionRadius = explosionRadius,
                Particle = particles[stage],
                CrushType = floor == 1 ? ProductCrushType.Timed : ProductCrushType.LineCollision,
                MinusFactor = 4,
                LimitCollision = 0.4f,
                HorizontalExtendMultiplier = 0.5f,
                CrushTime = 0.3f,
                CrushSound = sounds[stage * 2],
                StuckSound = sounds[stage * 2 + 1],
            });
        }

        var setup = ScriptableObject.CreateInstance<ProductSetup>();
        // The asset name and save key are both built from the product name, for example
        // EggProduct, so renaming a product changes its save key.
        setup.name = setup.SaveKey = name + "Product";
        setup.ObjectDetail = looks;
        setup.StartLevel = -1;
        setup.MaxLevel = 30;
        setup.PriceBaseValue = price;
        setup.PriceGrowth = 1.15;
        setup.PowerBaseValue = power;
        setup.PowerGrowth = 1.1;
        // A new list copied from EvolveLevels, so levels 10 and 25 apply to every product without
        // sharing the array.
        setup.PowerMultiplierLevels = new List<int>(EvolveLevels);
        setup.PowerMultiplier = 2;
        // RequiredUserLevel rises by 2 per floor: on floor 0 product levels 5, 10 and 25 need user
        // levels 3, 4 and 8; on floor 2 they need 7, 8 and 12.
        setup.BlockUpgradeDetails = new List<BlockUpgradeDetails>
        {
            new BlockUpgradeDetails { BlockObjectLevel = 5, RequiredUserLevel = 3 + floor * 2 },
            new BlockUpgradeDetails { BlockObjectLevel = EvolveLevels[0], RequiredUserLevel = 4 + floor * 2 },
            new BlockUpgradeDetails { BlockObjectLevel = EvolveLevels[1], RequiredUserLevel = 8 + floor * 2 },
        };
        return new IdleProductDetails { Setup = setup };
    }

    private SpriteDetail MakeSprite(Color color)
    {
        // The gradient runs from the product tint at 0 to white at 1.
        var gradient = new Gradient
        {
            colorKeys = new[] { new GradientColorKey(color, 0f), new GradientColorKey(Color.white, 1f) },
        };
        return new SpriteDetail { Image = Blank, Gradient = gradient, CrushedImage = Blank };
    }

    /// <summary>
    /// Powers are percentages: press speed 300 = 3 units/s up (6 down), press size 100 = scale 1,
    /// belt 120 = 1.2 units/s, production 90 = a product every 13000 / 90 / 60 = 2.4 s.
    /// </summary>
    private void MakeMachineUpgrades()
    {
        MachineUpgrades = ScriptableObject.CreateInstance<MachineUpgradeABSetup>();
        MachineUpgrades.name = MachineUpgrades.VersionKey = "machine_1b";
        MachineUpgrades.MachineUpgradeList = new List<FactoryMachineUpgrades>();
        // Three floors; cost is 10 to the floor index, so base prices scale 1, 10 and 100 times:
        // floor 2's press speed starts at 100 × 100 = 10000.
        for (int floor = 0; floor < 3; floor++)
        {
            double cost = Math.Pow(10, floor);
            // Save keys are numbered from 1, so floor 0 uses PressSpeedUpgradeFactory1Key.
            int number = floor + 1;
            // Arguments after the type: base price, price growth, base power, power growth,
            // maximum level; press size stops at level 10, the others at 20.
            MachineUpgrades.MachineUpgradeList.Add(new FactoryMachineUpgrades
            {
                Details = new List<IdleMachineDetails>
                {
                    MakeMachineUpgrade("PressSpeedUpgradeFactory" + number + "Key", "Press Speed", MachineUpgradeTypes.MachineSpeed, 100 * cost, 1.3, 300, 1.08, 20),
                    MakeMachineUpgrade("PressSizeUpgradeFactory" + number + "Key", "Press Size", MachineUpgradeTypes.MachineSize, 150 * cost, 1.4, 100, 1.03, 10),
                    MakeMachineUpgrade("LineSpeedUpgradeFactory" + number + "Key", "Belt Speed", MachineUpgradeTypes.LineSpeed, 120 * cost, 1.3, 120, 1.05, 20),
                    MakeMachineUpgrade("ProductionUpgradeFactory" + number + "Key", "Production", MachineUpgradeTypes.Production, 200 * cost, 1.3, 90, 1.06, 20),
                },
            });
        }
    }

    private IdleMachineDetails MakeMachineUpgrade(string saveKey, string header, MachineUpgradeTypes type,
        double price, double priceGrowth, double power, double powerGrowth, int maxLevel)
    {
        var setup = ScriptableObject.CreateInstance<MachineUpgradeSetup>();
        // The asset name equals the save key, which carries the floor number.
        setup.name = setup.SaveKey = saveKey;
        setup.Header = header;
        setup.Image = Blank;
        setup.Type = type;
        // Machine upgrades start at level 0, products at -1.
        setup.StartLevel = 0;
        setup.MaxLevel = maxLevel;
        setup.PriceBaseValue = price;
        setup.PriceGrowth = priceGrowth;
        setup.PowerBaseValue = power;
        setup.PowerGrowth = powerGrowth;
        return new IdleMachineDetails { Setup = setup };
    }

    private void MakeFloors()
    {
        Floors = ScriptableObject.CreateInstance<FactorySetup>();
        Floors.name = Floors.VersionKey = "factory_2a";
        // Index is the floor index: floor 0 needs level 0 and price 0, floor 1 level 3 and 1000,
        // floor 2 level 5 and 10000.
        Floors.Factories = new List<FactorySettings>
        {
            new FactorySettings { RequiredLevel = 0, UnlockPrice = 0 },
            new FactorySettings { RequiredLevel = 3, UnlockPrice = 1000 },
            new FactorySettings { RequiredLevel = 5, UnlockPrice = 10000 },
        };
    }

    /// <summary>
    /// The ruby: crushed by time on any floor's press; it pays nothing itself (the bonus popup does).
    /// </summary>
    private void MakeSpecialProduct()
    {
        var looks = ScriptableObject.CreateInstance<ObjectDetail>();
        looks.name = "Ruby";
        // One look only, with Particle None and no splash, pieces or explosion flag set.
        looks.SpriteDetails = new List<ProductDetail>
        {
            new ProductDetail
            {
                // A pink-red tint through MakeSprite, built like the normal products' looks.
                SpriteDetails = new List<SpriteDetail> { MakeSprite(new Color(0.9f, 0f, 0.3f)) },
                MarketItemImage = Blank,
                PoolKey = "Ruby",
                IsSpecialProduct = true,
                Particle = CrushObject.None,
                CrushType = ProductCrushType.Timed,
                MinusFactor = 8,
                LimitCollision = 0.3f,
                HorizontalExtendMultiplier = 0.3f,
                CrushTime = 0.5f,
                CrushSound = AudioTypes.SpecialItemRubyCrush,
                StuckSound = AudioTypes.SpecialItemRubyStuck,
            },
        };

        var setup = ScriptableObject.CreateInstance<ProductSetup>();
        setup.name = setup.SaveKey = "SpecialProductRuby";
        setup.ObjectDetail = looks;
        // Level range 0 to 1 with zero price and power.
        setup.StartLevel = 0;
        setup.MaxLevel = 1;
        setup.PriceBaseValue = 0;
        setup.PowerBaseValue = 0;
        SpecialProduct = new IdleProductDetails { Setup = setup };
    }

    /// <summary>
    /// ManagerFrenzy first: the tutorial offers booster button 0 and waits for a frenzy. TimeAdd is in
    /// real seconds (the booster clock is DateTime.UtcNow).
    /// </summary>
    private void MakeBoosters()
    {
        Boosters = new ReorderableBoosterList();
        // TimeAdd per booster in list order: 30 s, 300 s (5 min), 300 s and 3600 s (1 h).
        Boosters.List.Add(MakeBooster(BoosterType.ManagerFrenzy, 30, "Every machine at full speed"));
        Boosters.List.Add(MakeBooster(BoosterType.WorkFaster, 300, "Double money"));
        Boosters.List.Add(MakeBooster(BoosterType.LevelFaster, 300, "Double experience"));
        Boosters.List.Add(MakeBooster(BoosterType.OfflineBoost, 3600, "Boost offline earnings"));
    }

    private IdleBoosterDetails MakeBooster(BoosterType type, int seconds, string description)
    {
        var setup = ScriptableObject.CreateInstance<BoosterSetup>();
        // Save keys come from the enum name, for example WorkFasterBooster.
        setup.name = setup.SaveKey = type + "Booster";
        setup.Type = type;
        setup.TimeAdd = seconds;
        setup.Description = description;
        setup.Image = Blank;
        return new IdleBoosterDetails { Setup = setup };
    }

    private void MakeSettings()
    {
        Level = ScriptableObject.CreateInstance<LevelSettings>();
        Level.name = "LevelSettings";
        // Experience base 100 with multiplier 1.8 and a cap of 100 levels.
        Level.LevelBaseExp = 100;
        Level.LevelExpMultiplier = 1.8;
        Level.MaximumLevel = 100;

        Game = ScriptableObject.CreateInstance<GameSettings>();
        Game.name = "GameSettings";
        Game.OfflineEarningsFinalMultiplier = 0.88;
        Game.CrushedItemsDisappearPoint = 6;
        // The three collect odds add up to 1 (0.1 + 0.3 + 0.6).
        Game.QuadCollectOdds = 0.1f;
        Game.TripleCollectOdds = 0.3f;
        Game.DoubleCollectOdds = 0.6f;
        Game.BonusItemCrushSlowMotionTime = 1f;
        Game.BonusItemCrushPopupWaitTime = 0.5f;
        Game.BonusItemCrushPopupAnimTime = 1f;

        Notifications = ScriptableObject.CreateInstance<NotificationSettings>();
        Notifications.name = "NotificationSettings";
        Notifications.Title = "Your factory is waiting!";
        // Two message variants, each split into three text parts.
        Notifications.Contexts = new List<NotificationContext>
        {
            new NotificationContext { FirstPart = "Your crushers", SecondPart = "have made", ThirdPart = "Come back and collect it!" },
            new NotificationContext { FirstPart = "The presses", SecondPart = "are holding", ThirdPart = "Tap to collect!" },
        };

        Faces = ScriptableObject.CreateInstance<EvilFaceSettings>();
        Faces.name = "EvilFaceSettings";
        // Two placeholder sprites each for eyes and mouths, distinguished only by name.
        Faces.Eyes = new[] { new Sprite { name = "Eyes1" }, new Sprite { name = "Eyes2" } };
        Faces.Mouths = new[] { new Sprite { name = "Mouth1" }, new Sprite { name = "Mouth2" } };
        Faces.FadeInTime = 1f;
        Faces.EyesWidenTime = 1f;
        Faces.MouthAnimationTime = 2f;
        Faces.MouthAnimationLoopAmount = 3;
        Faces.EyesShrinkTime = 1f;
        Faces.FadeOutTime = 1f;
        Faces.WaitBetweenFades = 0.5f;
        // Min/max pairs: alpha 0.3 to 0.85, overall scale 0.5 to 1, wait 5 to 10.
        Faces.MinAlpha = 0.3f;
        Faces.MaxAlpha = 0.85f;
        Faces.RotationRange = 30f;
        Faces.EyeScaleMax = 1.2f;
        Faces.MouthScaleMax = 1.2f;
        Faces.GeneralScaleMin = 0.5f;
        Faces.GeneralScaleMax = 1f;
        Faces.WaitTimeMin = 5f;
        Faces.WaitTimeMax = 10f;
    }

    /// <summary>
    /// One blank clip and one mixer group per AudioTypes value, in enum order (SoundManager indexes
    /// both by the value). Ambience loops get a 10 s clip.
    /// </summary>
    private void MakeSounds()
    {
        Clips = new ReorderableList_AudioClip();
        Groups = new ReorderableList_AudioMixerGroup();
        // Enum.GetValues returns values in numeric order, so list position equals the enum value
        // only while AudioTypes members run 0, 1, 2 and on without gaps or duplicates.
        foreach (AudioTypes sound in Enum.GetValues(typeof(AudioTypes)))
        {
            // The five ambience members Factory1 to Factory3, Outside and FrenzyLoop get the 10 s
            // clip; all others get 1 s.
            bool loop = sound == AudioTypes.Factory1 || sound == AudioTypes.Factory2 || sound == AudioTypes.Factory3
                        || sound == AudioTypes.Outside || sound == AudioTypes.FrenzyLoop;
            Clips.List.Add(new AudioClip { name = sound.ToString(), length = loop ? 10f : 1f });
            // One group per value, named after its sound, so Clips and Groups always have the same
            // length.
            Groups.List.Add(new AudioMixerGroup { name = sound.ToString() });
        }
    }
}
