/*
 * Builds the three factory floors of the scene in code, along with the pooled world objects those
 * floors use. BuildFloors calls MakeFloor once per floor. MakeFloor uses MakeFloorPress and
 * FloorSprite to lay out each floor's belt, spawner, press, shutter and canvases, then hands the
 * parts to that floor's Factory. The finished floors go to factoryManager, and the shared splash
 * and special particles go to particleManager. MakeFloorTemplates then registers pool templates
 * with pooler, one per product key, one per crush tag, and one for each effect. floorMarket,
 * zoomHandler, assets and the managers are only read here, so they must be in place before
 * BuildFloors runs.
 */
using System.Collections.Generic;
using System.Linq;
using GarnoNo.Splatter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class MainScene
{
    /// <summary>
    /// Floor n sits at y = n * FloorSpacing; in a floor the belt's top is at y = FloorLineY, products
    /// spawn at x = -5.5 (so they leave at 6, past the ruby's 5.6) and the press stands at x = 0.
    /// </summary>
    private const float FloorSpacing = 10f;
    /// <summary>
    /// Belt, spawner, bonus point and press heights are offsets from this line, so changing it
    /// moves them together. The evil face at y = 3 and the shutter are not tied to it.
    /// </summary>
    private const float FloorLineY = -2f;

    private void BuildFloors()
    {
        // The count 3 matches the three branches of MakeFloorPress (0, 1, anything else). A fourth
        // floor would get the floor 2 press.
        for (int floor = 0; floor < 3; floor++)
        {
            factories.Add(MakeFloor(floor));
        }

        // factoryManager gets the same list object that now holds all three floors. floorMarket
        // holds whatever MakeMarket stored, so the interface must be built first or null is passed
        // here and in MakeFloor.
        Set(factoryManager, "factories", factories);
        Set(factoryManager, "moveAnimTime", 1f);
        Set(factoryManager, "cameraTransform", cameraRoot);
        Set(factoryManager, "floorMarket", floorMarket);
        Set(factoryManager, "zoomHandler", zoomHandler);
        factoryManager.SpecialProductDetails = assets.SpecialProduct;

        // These shared effects have no floor as parent, so deactivating a floor's root leaves them
        // active.
        Transform effects = Make("FloorEffects", null).transform;
        var splash = Make("SplashParticle", effects, typeof(ParticleSystem)).AddComponent<ParticleSystemHandler>();
        Set(particleManager, "splashParticleMain", splash);
        // The sub splash is a child of the main splash, so it moves with it.
        Set(particleManager, "splashParticleSub", Make<ParticleSystem>("SplashParticleSub", splash.transform));
        Set(particleManager, "specialAppearParticle", Make<ParticleSystem>("SpecialAppearParticle", effects));
        Set(particleManager, "specialParticle", Make<ParticleSystem>("SpecialParticle", effects));

        // SplatterSystem is fetched from managers, not added, so that object must already carry
        // the component. It gets one blank sprite and a cap of 30.
        SplatterSystem splatter = managers.GetComponent<SplatterSystem>();
        Set(splatter, "splatterSprites", new[] { assets.Blank });
        Set(splatter, "maxSplatters", 30);

        // Templates come last but depend only on assets and pooler, not on the floors built above.
        MakeFloorTemplates();
    }

    /// <summary>
    /// One floor: the factory with its belt, spawner and press (inside the container that a locked
    /// floor hides), the shutter, the unlock canvas and the zoom canvas.
    /// </summary>
    private Factory MakeFloor(int floor)
    {
        // Positions and FloorNumber use the zero-based index, while names use number. Floor 0 is
        // therefore Factory1, with UnlockFloor1Button and Floor1ZoomButton.
        int number = floor + 1;
        GameObject root = Make("Factory" + number, null);
        // For example, floor 2 sits at y = 20, and every local position below is relative to this
        // root.
        root.transform.position = new Vector3(0, floor * FloorSpacing, 0);
        var factory = root.AddComponent<Factory>();
        factory.FloorNumber = floor;

        // Belt, spawner, press, particles and face all go under Container, which also carries the
        // Shake and is given to factory as factoryContainer. Shutter and canvases hang from root
        // instead.
        GameObject container = Make("Container", root.transform);
        var shake = container.AddComponent<Shake>();

        var line = Make<ProductionLineMoving>("ProductionLine", container.transform);
        line.ProductionLineTransform = Make("LineTop", line.transform).transform;
        // LineTop marks the belt surface at y = -2 with no sprite. The visible TopLine sits a
        // quarter unit lower.
        line.ProductionLineTransform.localPosition = new Vector3(0, FloorLineY, 0);
        Transform topLine = FloorSprite("TopLine", line.transform, new Vector3(0, FloorLineY - 0.25f, 0)).transform;
        GameObject belt = Make("Belt", line.transform);
        belt.transform.localPosition = new Vector3(0, FloorLineY - 0.5f, 0);
        // A 16 by 1 box centred at y = -2.5 spans -3 to -2, so its top edge meets FloorLineY. Its
        // x span of -8 to 8 covers both the spawn point at -5.5 and the exit at 6.
        belt.AddComponent<BoxCollider2D>().size = new Vector2(16, 1);
        // The effector shares the belt collider's object and goes to the line as surfaceEffector.
        // Its speed is not set here.
        var effector = belt.AddComponent<SurfaceEffector2D>();
        var gears = new List<GearRotator>();
        for (int i = 0; i < 3; i++)
        {
            // Gears land at x = -4, 0 and 4, one unit below the belt top (y = -3).
            GameObject gear = FloorSprite("Gear" + (i + 1), line.transform, new Vector3(-4 + i * 4, FloorLineY - 1, 0));
            gears.Add(gear.AddComponent<GearRotator>());
        }

        Set(line, "topLine", topLine);
        Set(line, "surfaceEffector", effector);
        Set(line, "gears", gears);
        Set(line, "factory", factory);

        var spawner = Make<ProductFactory>("Spawner", container.transform);
        spawner.transform.localPosition = new Vector3(-5.5f, FloorLineY, 0);
        var spawnArea = spawner.gameObject.AddComponent<BoxCollider2D>();
        spawnArea.isTrigger = true;
        spawnArea.size = new Vector2(1.2f, 1);
        // With offset 0.5, the 1.2 by 1 trigger spans x -6.1 to -4.9 and y -2 to -1: the space
        // just above the belt at the spawn point.
        spawnArea.offset = new Vector2(0, 0.5f);
        Set(spawner, "factory", factory);

        factory.bonusAppearPos = Make("BonusAppearPos", container.transform).transform;
        // The bonus point is at (-6.5, -1.5): one unit left of the spawner, half a unit above the
        // belt, and outside the spawn trigger, which ends at x = -6.1.
        factory.bonusAppearPos.localPosition = new Vector3(-6.5f, FloorLineY + 0.5f, 0);

        MachineMoving machine = MakeFloorPress(floor, factory, container.transform);

        var frenzy = Make<FrenzyModeParticleHandler>("FrenzyParticles", container.transform);
        foreach (string name in new[] { "FrenzySteam", "FrenzySparks" })
        {
            var main = Make<ParticleSystem>(name, frenzy.transform).main;
            // main is a struct, but writing its properties changes the particle system itself, so
            // it needs no assignment back.
            main.loop = true;
        }

        var face = Make<EvilFaceHandler>("EvilFace", container.transform);
        face.transform.localPosition = new Vector3(-2, 3, 0);
        Set(face, "eye", FloorSprite("Eye", face.transform, Vector3.zero).GetComponent<SpriteRenderer>());
        Set(face, "mouth", FloorSprite("Mouth", face.transform, new Vector3(0, -0.6f, 0)).GetComponent<SpriteRenderer>());
        Set(face, "settings", assets.Faces);

        // The shutter hangs from root rather than container and sits at z = -1, in front of the
        // floor content at z = 0.
        var shutter = FloorSprite("Shutter", root.transform, new Vector3(0, 0, -1)).AddComponent<ShutterUnlockAnimation>();
        shutter.GetComponent<SpriteRenderer>().size = new Vector2(7.5f, 9.65f);
        Set(shutter, "shutter", shutter.GetComponent<SpriteRenderer>());
        Set(shutter, "leftWall", FloorSprite("LeftWall", shutter.transform, new Vector3(-3, 0, 0)).GetComponent<SpriteRenderer>());
        Set(shutter, "rightWall", FloorSprite("RightWall", shutter.transform, new Vector3(3, 0, 0)).GetComponent<SpriteRenderer>());
        Set(shutter, "chain1Root", FloorSprite("Chain1", shutter.transform, new Vector3(-2, 4, 0)).transform);
        Set(shutter, "chain2Root", FloorSprite("Chain2", shutter.transform, new Vector3(2, 4, 0)).transform);

        RectTransform unlockCanvas = Ui("UnlockCanvas", root.transform);
        // The shutter receives the unlock canvas's CanvasGroup and the unlock button's transform.
        // FactoryUnlockButton receives the Button itself plus its price and level texts.
        Set(shutter, "canvas", unlockCanvas.gameObject.AddComponent<CanvasGroup>());
        var unlock = Ui<FactoryUnlockButton>("UnlockPanel", unlockCanvas);
        Button unlockButton = Button("UnlockFloor" + number + "Button", unlock.transform, unlock.OnUnlockButtonClick);
        Set(unlock, "unlockButton", unlockButton);
        Set(unlock, "factory", factory);
        Set(unlock, "unlockButtonText", Text("Price", unlockButton.transform));
        Set(unlock, "reachLevelText", Text("ReachLevel", unlock.transform));
        Set(shutter, "unlockButton", unlockButton.transform);

        RectTransform zoomCanvas = Ui("ZoomCanvas", root.transform);
        var zoomGroup = zoomCanvas.gameObject.AddComponent<CanvasGroup>();
        // With both flags off, the zoom button takes no taps until something turns them back on.
        // factory holds the group as zoomFloorCanvas.
        zoomGroup.interactable = false;
        zoomGroup.blocksRaycasts = false;
        Button("Floor" + number + "ZoomButton", zoomCanvas, factory.OnZoomFloorButtonTap);

        // The parts go to factory only after each one is fully built.
        Set(factory, "productionFactory", spawner);
        Set(factory, "productionLine", line);
        Set(factory, "machine", machine);
        Set(factory, "shutterAnimation", shutter);
        Set(factory, "factoryContainer", container);
        Set(factory, "shake", shake);
        Set(factory, "floorMarket", floorMarket);
        Set(factory, "frenzyParticles", frenzy);
        Set(factory, "zoomFloorCanvas", zoomGroup);

        // FactoryManager switches on as many floors as there are product lists.
        root.SetActive(false);
        return factory;
    }

    /// <summary>
    /// The floor's press. Its crushing face (the CrushingArea's position, the bottom of its trigger box)
    /// reaches the belt's top at the bottom of the stroke and rests over 2 units above it at the top.
    /// Floor 0: a press whose body moves from -4.5 to about -2.35 (the head stops it at the top).
    /// Floor 1: a hammer on an arm 4 units long that turns about a pivot right of the press.
    /// Floor 2: a press whose body moves from -3.4 to -0.2.
    /// </summary>
    private MachineMoving MakeFloorPress(int floor, Factory factory, Transform container)
    {
        // Body and head exist on every floor, but only floor 0 places the head. Floors 1 and 2
        // leave it at the press origin.
        GameObject press = Make("Press", container);
        GameObject body = Make("Body", press.transform);
        GameObject head = Make("Head", press.transform);
        // arm starts as body, so on floors 0 and 2 both crushers ride on the body. Only floor 1
        // swaps in a separate arm.
        Transform arm = body.transform;
        MachineMoving machine;
        if (floor == 0)
        {
            machine = press.AddComponent<MachineMoving>();
            // The press origin is at y = 2.5, so the body at -2.35 rests at 0.15, which is 2.15
            // above the belt. At -4.5 it would sit at -2, the belt top.
            press.transform.localPosition = new Vector3(0, FloorLineY + 4.5f, 0);
            body.transform.localPosition = new Vector3(0, -2.35f, 0);
            head.transform.localPosition = new Vector3(0, -0.71f, 0);
        }
        else if (floor == 1)
        {
            machine = press.AddComponent<MachineHammerMoving>();
            // The hammer root at (4, -1.86) puts the pivot 4 units right of the press and 0.14
            // above the belt. The arm at -4 brings the crusher back over x = 0.
            body.transform.localPosition = new Vector3(4, FloorLineY + 0.14f, 0);
            arm = Make("HammerArm", body.transform).transform;
            arm.localPosition = new Vector3(-4, 0, 0);
            Set(machine, "hammerRoot", body.transform);
        }
        else
        {
            machine = press.AddComponent<PipeMachine>();
            // The press origin is at 1.4, so the body at -0.2 rests at 1.2, which is 3.2 above the
            // belt. At -3.4 it reaches -2, the belt top.
            press.transform.localPosition = new Vector3(0, FloorLineY + 3.4f, 0);
            body.transform.localPosition = new Vector3(0, -0.2f, 0);
        }

        GameObject topCrusher = FloorSprite("TopCrusher", body.transform, Vector3.zero);
        // TopCrusher rides on body and BottomCrusher on arm. On floor 1 these are the pivot and
        // the arm's far end.
        GameObject bottomCrusher = FloorSprite("BottomCrusher", arm, Vector3.zero);
        GameObject crushingArea = Make("CrushingArea", bottomCrusher.transform);
        crushingArea.tag = "CrushingArea";
        var crushBox = crushingArea.AddComponent<BoxCollider2D>();
        crushBox.isTrigger = true;
        crushBox.size = new Vector2(1.2f, 1);
        // This is the same 1.2 by 1 box with offset 0.5 as the spawn area, so it rises one unit
        // above the crusher and its bottom edge is the crushing face.
        crushBox.offset = new Vector2(0, 0.5f);
        crushingArea.AddComponent<CollisionTracker>().MachineMoving = machine;

        // The splash point is a child of the bottom crusher, so it travels with the crushing face.
        machine.MachineSplashArea = Make("SplashArea", bottomCrusher.transform);
        machine.MachineSplashTransform = machine.MachineSplashArea.transform;
        Set(machine, "bodyPart", body);
        Set(machine, "headPart", head);
        Set(machine, "bottomCrasher", bottomCrusher.transform);
        Set(machine, "topCrasher", topCrusher.transform);
        Set(machine, "factory", factory);
        return machine;
    }

    private GameObject FloorSprite(string name, Transform parent, Vector3 localPosition)
    {
        // Every floor sprite uses the same assets.Blank and differs only by name, parent and local
        // position.
        GameObject sprite = Make(name, parent);
        sprite.transform.localPosition = localPosition;
        sprite.AddComponent<SpriteRenderer>().sprite = assets.Blank;
        return sprite;
    }

    /// <summary>
    /// The world pool templates: a product per pool key (the ruby with its particles), a particle per
    /// crush tag, the splash, the crushed piece, the shadow and the money label.
    /// </summary>
    private void MakeFloorTemplates()
    {
        // These are the special product's pool keys. A template whose key is among them also gets
        // SpecialProduct and its two particles.
        var specialKeys = assets.SpecialProduct.Setup.ObjectDetail.SpriteDetails.Select(d => d.PoolKey).ToList();
        // Products come from both lists' factories plus the special product. One product may
        // appear in more than one place.
        IEnumerable<IdleProductDetails> products = assets.Products.ProductsForFactory
            .Concat(assets.AllProducts.ProductsForFactory)
            .SelectMany(f => f.ProductsForFactory)
            .Append(assets.SpecialProduct);
        // Distinct builds each pool key once, even when several products share it. A key shared by
        // the special product and a normal one is therefore built as special.
        foreach (string key in products.SelectMany(p => p.Setup.ObjectDetail.SpriteDetails).Select(d => d.PoolKey).Distinct())
        {
            GameObject product = Make(key, null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D));
            product.layer = LayerMask.NameToLayer("Product");
            product.tag = "Product";
            // Heavy enough that an explosion's force (60000) makes a hop, not a flight.
            product.GetComponent<Rigidbody2D>().mass = 500;
            var idle = product.AddComponent<IdleProduct>();
            if (specialKeys.Contains(key))
            {
                var special = product.AddComponent<SpecialProduct>();
                foreach (string name in new[] { "glowParticle", "sparkleParticle" })
                {
                    var particle = Make<ParticleSystem>(name, product.transform);
                    var main = particle.main;
                    main.loop = true;
                    // Each particle name also serves as the field name it is set to on
                    // SpecialProduct.
                    Set(special, name, particle);
                }
            }

            pooler.Register(Template(idle), key);
        }

        string[] crushTags =
        {
            "EggCrush1", "EggCrush2", "HamburgerCrush1", "HamburgerCrush2", "HamburgerCrush4", "FruitCrush1",
            "FruitCrush2", "FruitCrush3", "IceCreamCrush2", "IceCreamCrush3", "PhoneCrush1", "PhoneCrush2",
            "PhoneCrush3", "MoneyCrush1", "MoneyCrush2", "MoneyCrush3", "ColorToyCrush3", "BallCrush1", "BallCrush2",
            "BallCrush3", "ClockCrush1", "ClockCrush2", "ClockCrush3", "PatisserieCrush1", "PatisserieCrush3",
            "PatisserieCrush4", "ExplosiveCrush1", "ExplosiveCrush2", "ExplosiveCrush3", "ExplosiveCrush4",
            "JuiceCrush1", "JuiceCrush3", "JuiceCrush4", "DiamondCrush1", "SnackCrush1", "SnackCrush2", "SnackCrush3",
            "DairyCrush1", "DairyCrush2", "DairyCrush3", "PirateCrush1", "PirateCrush2", "PirateCrush3",
        };
        // Each crush tag gets its own particle template registered under that tag. A name not in
        // the list, such as HamburgerCrush3, has no template.
        foreach (string tag in crushTags)
        {
            var particle = Make(tag, null, typeof(ParticleSystem)).AddComponent<ParticleSystemHandler>();
            pooler.Register(Template(particle), tag);
        }

        var splash = Make(nameof(SplashEffect), null, typeof(SpriteRenderer)).AddComponent<SplashEffect>();
        Set(splash, "splashSprites", new List<Sprite> { assets.Blank });
        // The splash, crushed piece and shadow are registered without a key, unlike products and
        // crush particles.
        pooler.Register(Template(splash));
        pooler.Register(Template(Make(nameof(CrushedProduct), null, typeof(SpriteRenderer)).AddComponent<CrushedProduct>()));
        pooler.Register(Template(Make(nameof(ProductShadow), null, typeof(SpriteRenderer)).AddComponent<ProductShadow>()));

        var money = Make<MoneyGained>(nameof(MoneyGained), null);
        Set(money, "targetColor", Color.green);
        // The money label uses TextMeshPro, the world-space text, rather than the canvas text the
        // interface uses.
        Set(money, "moneyAmountText", Make<TextMeshPro>("Amount", money.transform));
        pooler.Register(Template(money));
    }
}
