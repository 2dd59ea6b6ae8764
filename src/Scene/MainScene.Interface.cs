/*
 * Builds the screen-space interface under canvas: the top menu, the operator icon, one icon per
 * booster type, the market with its three tabbed panels, and the floor indicator template. Each
 * builder creates its objects, adds handler components, and passes them their child texts, images,
 * buttons and particles. Results such as topMenu, floorMarket, marketHandler and
 * floorIndicatorTemplate are kept in MainScene fields, and the product and operator cards go to
 * pooler. The popup templates and zoomHandler are read here, so they must exist beforehand.
 * BuildFloors in turn reads floorMarket, so this must run before it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class MainScene
{
    private void BuildInterface()
    {
        // MakeMarket is the only builder whose result another part of MainScene depends on. The
        // other four builders use none of each other's results.
        MakeTopMenu();
        MakeOperatorIcon();
        MakeBoosterIcons();
        MakeMarket();
        MakeFloorIndicators();
    }

    private void MakeTopMenu()
    {
        RectTransform menu = Ui("TopMenu", canvas);
        // The top menu's handler is stored in topMenu. collectButton is kept as a field and also
        // given to the handler.
        topMenu = menu.gameObject.AddComponent<TopMenuHandler>();
        mainBuck = Ui<Image>("CurrencyIcon", menu).transform;
        TextMeshProUGUI currencyText = Text("CurrencyText", menu);
        TextMeshProUGUI levelText = Text("LevelText", menu);
        var levelBar = Ui<LevelBar>("LevelBar", menu);
        Set(levelBar, "levelBarFill", Ui<Image>("Fill", levelBar.transform));
        // The level-up callback can be passed at creation because topMenu already exists on the
        // menu object.
        Button levelUpButton = Button("LevelUpButton", menu, topMenu.OnLevelUpButtonTap);
        collectButton = Button("CollectButton", menu, topMenu.OnCollectButtonTap);
        Set(topMenu, "collectButton", collectButton);
        Set(topMenu, "collectButtonText", Text("CollectText", collectButton.transform));
        Set(topMenu, "levelText", levelText);
        Set(topMenu, "levelUpButton", levelUpButton);
        Set(topMenu, "currencyValue", currencyText);
        Set(topMenu, "levelBar", levelBar);
        Set(topMenu, "levelUpPopupTemplate", levelUpPopupTemplate);
        Set(topMenu, "collectPopupTemplate", collectPopupTemplate);

        // This button is made without a callback because BonusManager lives on the button's own
        // GameObject, so the listener is attached once that component exists. The settings and
        // zoom buttons follow the same order.
        Button bonusButton = Button("BonusButton", menu);
        bonusManager = bonusButton.gameObject.AddComponent<BonusManager>();
        bonusButton.onClick.AddListener(bonusManager.OnBonusTap);
        Set(bonusManager, "topMenuHandler", topMenu);
        Set(bonusManager, "bonusButton", bonusButton);
        Set(bonusManager, "bonusPopupTemplate", bonusPopupTemplate);
        Set(bonusManager, "fillImage", Ui<Image>("Fill", bonusButton.transform));
        Set(bonusManager, "bonusStarParticle", Make<ParticleSystem>("StarParticle", bonusButton.transform));

        Button settings = Button("SettingsButton", menu);
        var settingsHandler = settings.gameObject.AddComponent<SettingsHandler>();
        settings.onClick.AddListener(settingsHandler.OnSettingsTap);
        Set(settingsHandler, "settingsButton", settings);
        Set(settingsHandler, "settingsPopupTemplate", settingsPopupTemplate);
        // Only the settings GameObject is kept in a field, not its handler.
        settingsButton = settings.gameObject;

        Button zoom = Button("ZoomButton", menu);
        zoomButton = zoom.gameObject.AddComponent<ZoomButton>();
        zoom.onClick.AddListener(zoomButton.OnZoomButtonTap);
        // ZoomButton shares the same zoomHandler that BuildFloors hands to factoryManager.
        Set(zoomButton, "zoomHandler", zoomHandler);
    }

    private void MakeOperatorIcon()
    {
        var icon = Ui<Image>("OperatorIcon", canvas);
        var handler = icon.gameObject.AddComponent<OperatorIconHandler>();
        // There are three entries, the same count as the floors BuildFloors creates.
        Set(handler, "operatorFactoryImages", new[] { assets.Blank, assets.Blank, assets.Blank });
        Set(handler, "operatorImage", Ui<Image>("OperatorImage", icon.transform));
        Set(handler, "operatorIcon", icon);
        Set(handler, "levelText", Text("OperatorLevel", icon.transform));
        Set(handler, "upgradeParticle", Make<ParticleSystem>("UpgradeParticle", icon.transform));
        Set(handler, "notification", MakeNotificationIcon(icon.transform));
        operatorIcon = icon.gameObject;
    }

    /// <summary>
    /// A "!" badge, hidden until its owner activates it.
    /// </summary>
    private NotificationIcon MakeNotificationIcon(Transform parent)
    {
        // The badge is a "!" text and starts inactive. A component added to an inactive object
        // gets its Awake only when the object is activated.
        TextMeshProUGUI badge = Text("Notification", parent, "!");
        badge.gameObject.SetActive(false);
        return badge.gameObject.AddComponent<NotificationIcon>();
    }

    /// <summary>
    /// One icon per booster type, labelled with the type; each hides itself while its booster is off.
    /// </summary>
    private void MakeBoosterIcons()
    {
        var icons = Ui<BoosterIcons>("BoosterIcons", canvas);
        var handlers = new List<BoosterIconHandler>();
        Transform particles = Make("BoosterParticles", canvas).transform;
        // Enum.GetValues returns the types in order of their numeric values, so the icons and the
        // handlers list follow that order.
        foreach (BoosterType type in System.Enum.GetValues(typeof(BoosterType)))
        {
            var handler = Ui<BoosterIconHandler>(type + "Icon", icons.transform);
            Set(handler, "fill", Ui<Image>("Fill", handler.transform));
            Set(handler, "type", type);
            Text("Label", handler.transform, type.ToString());
            handlers.Add(handler);

            // Each type also gets a particle object under BoosterParticles, set to the same type
            // but kept in no list here.
            GameObject particle = Make(type + "Particle", particles, typeof(ParticleSystem));
            Set(particle.AddComponent<BoosterParticleHandler>(), "type", type);
        }

        // icons receives the list only after every type has been added.
        Set(icons, "icons", handlers);
    }

    private void MakeMarket()
    {
        // This floorMarket is what BuildFloors later hands to factoryManager and to every Factory.
        floorMarket = Ui<FloorMarketHandler>("Market", canvas);
        var tabs = Ui<TabsHandler>("Tabs", floorMarket.transform);

        marketHandler = Ui<MarketHandler>("ProductsPanel", floorMarket.transform);
        Set(marketHandler, "contentTransform", Ui("Content", marketHandler.transform));
        Set(marketHandler, "floorMarket", floorMarket);

        machineMarket = Ui<MachineUpgradeMarket>("OperatorsPanel", floorMarket.transform);
        Set(machineMarket, "contentTransform", Ui("Content", machineMarket.transform));
        Set(machineMarket, "floorMarket", floorMarket);

        // The frenzy panel starts inactive, while the products and operators panels stay active.
        boosterMarket = Ui<BoosterMarketHandler>("FrenzyPanel", floorMarket.transform);
        Set(boosterMarket, "contentTransform", Ui("Content", boosterMarket.transform));
        // The booster card goes straight to boosterMarket as its template, not into the pool.
        Set(boosterMarket, "boosterTemplate", MakeBoosterCard());
        boosterMarket.gameObject.SetActive(false);

        productsTabButton = MakeTab("ProductsTab", tabs.transform, marketHandler.gameObject);
        operatorsTabButton = MakeTab("OperatorsTab", tabs.transform, machineMarket.gameObject);
        frenzyTabButton = MakeTab("FrenzyTab", tabs.transform, boosterMarket.gameObject);
        // Tabs are listed as products, operators, frenzy, matching the panels they show.
        Set(tabs, "marketTabs", new List<MarketTabItem>
        {
            productsTabButton.GetComponent<MarketTabItem>(),
            operatorsTabButton.GetComponent<MarketTabItem>(),
            frenzyTabButton.GetComponent<MarketTabItem>(),
        });
        // Only the products and operators tabs get a notification badge. The frenzy tab has none.
        Set(marketHandler, "notificationIcon", MakeNotificationIcon(productsTabButton.transform));
        Set(machineMarket, "notificationIcon", MakeNotificationIcon(operatorsTabButton.transform));

        // Product and operator cards are registered without a key.
        pooler.Register(MakeProductCard());
        pooler.Register(MakeOperatorCard());
    }

    private Button MakeTab(string name, Transform parent, GameObject content)
    {
        Button tab = Button(name, parent);
        var item = tab.gameObject.AddComponent<MarketTabItem>();
        // As with the top-menu buttons, the tap handler is attached only after MarketTabItem is
        // added to the tab's own object.
        tab.onClick.AddListener(item.OnButtonTap);
        Set(item, "content", content);
        return tab;
    }

    /// <summary>
    /// The card root holds the Button and the hold controller, so a hold on the card buys or upgrades.
    /// </summary>
    private static T MakeCardRoot<T>(string name) where T : MarketItem
    {
        RectTransform root = Ui(name, null);
        root.gameObject.AddComponent<Image>();
        root.gameObject.AddComponent<Button>();
        // Image, Button, ButtonHoldController and Animator sit on the same object as the card, so
        // GetComponent on the card finds them in the card builders.
        root.gameObject.AddComponent<ButtonHoldController>();
        root.gameObject.AddComponent<Animator>();
        var card = root.gameObject.AddComponent<T>();
        Set(card, "flashImage", Ui<Image>("Flash", root));
        return card;
    }

    private ProductItem MakeProductCard()
    {
        var card = MakeCardRoot<ProductItem>("ProductCard");
        Set(card, "productImage", Ui<Image>("ProductImage", card.transform));
        Set(card, "priceText", Text("Price", card.transform));
        Set(card, "levelText", Text("Level", card.transform));
        Set(card, "valueText", Text("Value", card.transform));
        Set(card, "buttonHold", card.GetComponent<ButtonHoldController>());
        Set(card, "evolvePopup", evolvePopupTemplate);

        // The star has no parent and is its own template. It reaches the card only as the
        // progression controller's starTemplate.
        var star = Ui<Image>("Star", null).gameObject.AddComponent<ProductStar>();
        Set(star, "starFillSprite", new Sprite { name = "StarFill" });
        Set(star, "starEmptySprite", new Sprite { name = "StarEmpty" });
        Template(star);
        var progression = Ui<ProductProgressionController>("Progression", card.transform);
        Set(progression, "starTemplate", star);
        Set(progression, "barImage", Ui<Image>("Bar", progression.transform));
        Set(card, "progressionController", progression);
        return Template(card);
    }

    private MachineUpgradeItem MakeOperatorCard()
    {
        var card = MakeCardRoot<MachineUpgradeItem>("OperatorCard");
        Set(card, "productImage", Ui<Image>("UpgradeImage", card.transform));
        Set(card, "headerText", Text("Header", card.transform));
        Set(card, "priceText", Text("Price", card.transform));
        Set(card, "levelText", Text("Level", card.transform));
        Set(card, "buttonHold", card.GetComponent<ButtonHoldController>());
        // upgradeButton is the root's Button from MakeCardRoot, so the whole card serves as the
        // upgrade button.
        Set(card, "upgradeButton", card.GetComponent<Button>());
        return Template(card);
    }

    private BoosterItem MakeBoosterCard()
    {
        // This card skips MakeCardRoot: its root has no Image, Button or hold controller, and taps
        // go through its two buttons.
        RectTransform root = Ui("BoosterCard", null);
        root.gameObject.AddComponent<Animator>();
        var card = root.gameObject.AddComponent<BoosterItem>();
        Set(card, "flashImage", Ui<Image>("Flash", root));
        Set(card, "boosterImage", Ui<Image>("BoosterImage", root));
        Set(card, "boosterText", Text("Description", root));
        Set(card, "timeLeftText", Text("TimeLeft", root));
        Button ready = Button("ReadyButton", root, card.ActivatePowerUp);
        // The ready and active buttons both call ActivatePowerUp, and each has its own TimeAdd
        // text.
        Button active = Button("ActiveButton", root, card.ActivatePowerUp);
        Set(card, "readyTimeAddText", Text("TimeAdd", ready.transform));
        Set(card, "activeTimeAddText", Text("TimeAdd", active.transform));
        Set(card, "readyBoosterButton", ready);
        Set(card, "activeBoosterButton", active);
        return Template(card);
    }

    /// <summary>
    /// GameManager clones the template into the parent, one indicator per floor.
    /// </summary>
    private void MakeFloorIndicators()
    {
        floorIndicatorParent = Ui("FloorIndicators", canvas);
        // The template has no parent and only a FloorText label. floorIndicatorParent is kept
        // separately as the place for the copies.
        RectTransform root = Ui("FloorIndicator", null);
        root.gameObject.AddComponent<Animator>();
        floorIndicatorTemplate = root.gameObject.AddComponent<FloorIndicator>();
        Set(floorIndicatorTemplate, "floorText", Text("FloorText", root));
        Template(floorIndicatorTemplate);
    }
}
