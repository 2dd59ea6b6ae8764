using System.Collections.Generic;
using GarnoNo;
using GarnoNo.Popup;
using GarnoNo.Rating;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class MainScene
{
    /// <summary>
    /// Five star slots, each a BaseStar with its Star child.
    /// </summary>
    private const int EvolveStarCount = 5;

    private PopupAdditionalMultiplier additionalMultiplierPopupTemplate;

    /// <summary>
    /// The popup templates (prefabs), each a root object with a background and its content.
    /// </summary>
    private void BuildPopups()
    {
        // Built first because the collect, level-up and bonus popups keep it as their
        // popupTemplate; built later, they would hold null.
        additionalMultiplierPopupTemplate = MakeAdditionalMultiplierPopup();
        // These templates feed the top menu, the bonus button, the product card and the settings
        // button, so this method has to run before BuildInterface.
        collectPopupTemplate = MakeCollectPopup();
        levelUpPopupTemplate = MakeLevelUpPopup();
        bonusPopupTemplate = MakeBonusPopup();
        offlineEarningsPopupTemplate = MakeOfflineEarningsPopup();
        evolvePopupTemplate = MakeEvolvePopup();
        settingsPopupTemplate = MakeSettingsPopup();
        ratingPopupTemplate = MakeRatingPopup();
        loadingPopupTemplate = MakeLoadingPopup();
    }

    /// <summary>
    /// A popup root with a dark background and its content object (popupContent).
    /// </summary>
    private static T NewPopup<T>(string name, out RectTransform content) where T : PopupBase
    {
        T popup = Ui<T>(name, null);
        // The background is the first child, so the content added after it draws on top of it; 75%
        // black.
        Ui<Image>("Background", popup.transform).color = new Color(0f, 0f, 0f, 0.75f);
        content = Ui("Content", popup.transform);
        popup.popupContent = content.gameObject;
        return popup;
    }

    private PopupAdditionalMultiplier MakeAdditionalMultiplierPopup()
    {
        var popup = NewPopup<PopupAdditionalMultiplier>("PopupAdditionalMultiplier", out RectTransform content);
        Text("Title", content, "EXTRA x1.5");
        Set(popup, "currencyText", Text("ExtraPopupAmount", content));
        Set(popup, "rubyPosition", Ui<Image>("RubyPosition", content));
        Button("ExtraPopupButton", content, popup.OnCollectButtonTap);
        Set(popup, "multipliedCollectButton", Button("ExtraPopupVideoButton", content, popup.OnMultipliedCollectButtonTap));
        return Template(popup);
    }

    private PopupCollect MakeCollectPopup()
    {
        var popup = NewPopup<PopupCollect>("PopupCollect", out RectTransform content);
        Text("Title", content, "COLLECT");
        Set(popup, "popupTemplate", additionalMultiplierPopupTemplate);
        Set(popup, "currentCurrencyText", Text("CollectPopupAmount", content));
        Set(popup, "rubyPosition", Ui<Image>("RubyPosition", content));
        // The plain button is the one kept as collectButton; MakeCollectButtons sets the
        // multiplied ones itself.
        Set(popup, "collectButton", MakeCollectButtons(popup, content, "CollectPopup", popup.OnCollectButtonTap, popup.OnMultipliedCollectButtonTap));
        return Template(popup);
    }

    private PopupLevelUp MakeLevelUpPopup()
    {
        var popup = NewPopup<PopupLevelUp>("PopupLevelUp", out RectTransform content);
        Text("Title", content, "LEVEL UP");
        Set(popup, "popupTemplate", additionalMultiplierPopupTemplate);
        Set(popup, "levelText", Text("LevelUpPopupLevel", content));
        Set(popup, "levelBonusAmountText", Text("LevelUpPopupAmount", content));
        Set(popup, "rubyPosition", Ui<Image>("RubyPosition", content));
        Set(popup, "collectButton", MakeCollectButtons(popup, content, "LevelUpPopup", popup.OnCollectButtonTap, popup.OnMultipliedCollectButtonTap));
        return Template(popup);
    }

    private PopupBonus MakeBonusPopup()
    {
        var popup = NewPopup<PopupBonus>("PopupBonus", out RectTransform content);
        // Found by the name NewPopup gives it. If the background is renamed, Find returns null and
        // this line throws.
        Set(popup, "popupBackground", popup.transform.Find("Background").GetComponent<Image>());
        Set(popup, "content", content);
        Set(popup, "popupTemplate", additionalMultiplierPopupTemplate);
        // Two text pairs for the bonus popup: a bonus and a jackpot.
        Set(popup, "popupContexts", new List<PopupContexts>
        {
            new PopupContexts { topText = "BONUS!", bottomText = "You crushed the ruby" },
            new PopupContexts { topText = "JACKPOT!", bottomText = "The ruby paid out" },
        });
        Set(popup, "topText", Text("BonusPopupTopText", content));
        Set(popup, "bonusAmountText", Text("BonusPopupAmount", content));
        Set(popup, "bottomText", Text("BonusPopupBottomText", content));
        Set(popup, "rubyPosition", Ui<Image>("RubyPosition", content));
        // The plain button's return value is not kept here, but its click still reaches
        // OnCollectButtonTap.
        MakeCollectButtons(popup, content, "BonusPopup", popup.OnCollectButtonTap, popup.OnMultipliedCollectButtonTap);
        return Template(popup);
    }

    /// <summary>
    /// The plain collect button and the double, triple and quadruple ones, which pay after a video.
    /// </summary>
    private static Button MakeCollectButtons(PopupBase popup, Transform content, string prefix, UnityAction collect, UnityAction multiplied)
    {
        // The X2, X3 and X4 buttons all call the same multiplied handler, and the field names they
        // are set into are fixed.
        Button plain = Button(prefix + "Button", content, collect);
        Set(popup, "collectDoubleButton", Button(prefix + "X2Button", content, multiplied));
        Set(popup, "tripleCollectButton", Button(prefix + "X3Button", content, multiplied));
        Set(popup, "quadrupleCollectButton", Button(prefix + "X4Button", content, multiplied));
        return plain;
    }

    private PopupOfflineEarnings MakeOfflineEarningsPopup()
    {
        var popup = NewPopup<PopupOfflineEarnings>("PopupOfflineEarnings", out RectTransform content);
        popup.WillAbbrivate = true;
        popup.WillSpawnRubies = true;
        Text("Title", content, "WELCOME BACK");
        Set(popup, "amountText", Text("OfflinePopupAmount", content));
        Set(popup, "collectButton", Button("OfflinePopupButton", content, popup.OnCollectButtonTap));
        Set(popup, "collectDoubleButton", Button("OfflinePopupX2Button", content, popup.OnCollectDoubleButtonTap));
        return Template(popup);
    }

    private PopupProductEvolve MakeEvolvePopup()
    {
        var popup = NewPopup<PopupProductEvolve>("PopupProductEvolve", out RectTransform content);
        popup.gameObject.AddComponent<CanvasGroup>();
        Text("Title", content, "EVOLVED!");
        Set(popup, "glow1", Ui<Image>("Glow1", content));
        Set(popup, "glow2", Ui<Image>("Glow2", content));
        Set(popup, "baseImage", Ui<Image>("BaseImage", content));
        Set(popup, "fromImage", Ui<Image>("FromImage", content));
        Set(popup, "toImage", Ui<Image>("ToImage", content));
        var baseStars = new Image[EvolveStarCount];
        var stars = new Image[EvolveStarCount];
        // Star i is a child of BaseStar i, so both arrays line up by index.
        for (int i = 0; i < EvolveStarCount; i++)
        {
            baseStars[i] = Ui<Image>("BaseStar" + (i + 1), content);
            stars[i] = Ui<Image>("Star" + (i + 1), baseStars[i].transform);
        }

        Set(popup, "baseStars", baseStars);
        Set(popup, "stars", stars);
        Set(popup, "starParticle1", Ui<ParticleSystem>("StarParticle", content));
        Set(popup, "shineCloud", Ui<ParticleSystem>("ShineCloud", content));
        return Template(popup);
    }

    private PopupSettings MakeSettingsPopup()
    {
        var popup = NewPopup<PopupSettings>("PopupSettings", out RectTransform content);
        Text("Title", content, "SETTINGS");
        Set(popup, "soundOnSprite", assets.Blank);
        Set(popup, "soundOffSprite", assets.Blank);
        Set(popup, "muteButton", Button("SettingsSoundButton", content, popup.OnSoundButtonTap).gameObject);
        GameObject haptic = Button("SettingsHapticButton", content, popup.OnHapticTouchTap).gameObject;
        haptic.AddComponent<Animator>();
        Set(popup, "hapticButton", haptic);
        Set(popup, "noAdsButton", Button("SettingsNoAdsButton", content, popup.OnNoAdsButtonTap));
        Set(popup, "restoreButton", Button("SettingsRestoreButton", content, popup.OnRestoreButtonTap));
        Set(popup, "leaderboardButton", Button("SettingsLeaderboardButton", content, popup.OnLeaderboardButtonTap));
        GameObject ruby = Button("RubyInstagramButton", content, popup.OnRubyInstagramButtonTap).gameObject;
        ruby.AddComponent<Animator>();
        Set(popup, "RubyInstagram", ruby);
        GameObject zentetra = Button("ZENTETRAInstagramButton", content, popup.OnZENTETRAInstagramButtonTap).gameObject;
        zentetra.AddComponent<Animator>();
        Set(popup, "ZENTETRAInstagram", zentetra);
        Button("SettingsCloseButton", content, popup.OnSettingsClosed);
        return Template(popup);
    }

    private PopupRating MakeRatingPopup()
    {
        var popup = NewPopup<PopupRating>("PopupRating", out RectTransform content);
        Text("Title", content, "ENJOYING THE GAME? RATE US!");
        Button("RatePopupButton", content, popup.OnRateButtonTap);
        Button("RatePopupCloseButton", content, popup.OnCloseButtonTap);
        return Template(popup);
    }

    private PopupLoading MakeLoadingPopup()
    {
        var popup = NewPopup<PopupLoading>("PopupLoading", out RectTransform content);
        Set(popup, "icon", Ui<Image>("Icon", content));
        Text("Title", content, "LOADING");
        return Template(popup);
    }

    /// <summary>
    /// The tutorial (its manager, screens, continue button and raycast blocker), the upper-floor
    /// notification panel and the developer panel with the banner test buttons.
    /// </summary>
    private void BuildTutorial()
    {
        // Built first because the tutorial stores it as upperFloorTutorialVisual.
        notificationPanel = MakeNotificationPanel();

        RectTransform root = Ui("Tutorial", canvas);
        var tutorial = root.gameObject.AddComponent<TutorialManager>();
        Set(tutorial, "operatorIcon", operatorIcon);
        Set(tutorial, "bonusButton", bonusManager.gameObject);
        Set(tutorial, "floorIndicators", floorIndicatorParent.gameObject);
        Set(tutorial, "zoomOutButton", zoomButton.gameObject);
        Set(tutorial, "settingsButton", settingsButton);
        Set(tutorial, "collectButton", collectButton);
        Set(tutorial, "productsTabButton", productsTabButton);
        Set(tutorial, "operatorsTabButton", operatorsTabButton);
        Set(tutorial, "frenzyTabButton", frenzyTabButton);
        Set(tutorial, "upperFloorTutorialVisual", notificationPanel);
        Set(tutorial, "topMenu", topMenu);
        Set(tutorial, "bonusManager", bonusManager);
        // MakeFloor leaves every floor root inactive, so the lookup has to include inactive
        // children; without true it finds nothing. factories must already be filled by
        // BuildFloors.
        Set(tutorial, "machine", factories[0].GetComponentInChildren<MachineMoving>(true));
        Set(tutorial, "productsContainer", factories[0].GetComponentInChildren<ProductFactory>(true).transform);
        Set(tutorial, "machineMarket", machineMarket);
        Set(tutorial, "boosterMarket", boosterMarket);
        Set(tutorial, "firstFloorFactory", factories[0]);

        RectTransform blocker = Ui("TutorialRaycastBlocker", root);
        // Fully transparent yet still a raycast target, so while active it stops taps from
        // reaching what lies under it.
        blocker.gameObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        // Stays off until the tutorial switches it on.
        blocker.gameObject.SetActive(false);
        Set(tutorial, "raycastBlocker", blocker.gameObject);

        // Only the crush and upper-floor screens are popup-only; the rest show the girl.
        Set(tutorial, "welcomeScreen", MakeTutorialScreen("WelcomeScreen", root, "Welcome to your factory! Let's crush some products.", false));
        Set(tutorial, "unlockItemScreen", MakeTutorialScreen("UnlockItemScreen", root, "Hold the first product to buy it.", false));
        Set(tutorial, "crushItemScreen", MakeTutorialScreen("CrushItemScreen", root, "Tap the screen to crush the product!", true));
        Set(tutorial, "collectScreen", MakeTutorialScreen("CollectScreen", root, "Collect the money you made.", false));
        Set(tutorial, "hireOperatorScreen", MakeTutorialScreen("HireOperatorScreen", root, "Hire a manager to run the press: FREE!", false));
        Set(tutorial, "frenzyScreen", MakeTutorialScreen("FrenzyScreen", root, "Start the Manager Frenzy booster!", false));
        Set(tutorial, "upperFloorsScreen", MakeTutorialScreen("UpperFloorsScreen", root, "Swipe down to visit the upper floors.", true));

        Button continueButton = Button("ContinueButton", root, tutorial.ContinueToNextStep);
        // Hidden at start.
        continueButton.gameObject.SetActive(false);
        Set(tutorial, "continueButton", continueButton.gameObject);

        MakeDeveloperPanel();
    }

    /// <summary>
    /// An inactive tutorial screen: a popup alone, or the girl with a speech bubble; the message is
    /// the popup's or the bubble's text.
    /// </summary>
    private static TutorialScreen MakeTutorialScreen(string name, Transform parent, string message, bool popupOnly)
    {
        var screen = Ui<TutorialScreen>(name, parent);
        var background = Ui<Image>("Background", screen.transform);
        // Transparent at start (alpha 0).
        background.color = new Color(0f, 0f, 0f, 0f);
        Set(screen, "bgWithAlpha", background);
        // An empty array rather than none, so the screen holds no extra objects.
        Set(screen, "extraObjects", new GameObject[0]);
        Set(screen, "popupOnly", popupOnly);
        if (popupOnly)
        {
            RectTransform popup = Ui("Popup", screen.transform);
            Text("Message", popup, message);
            RectTransform entrance = Ui("PopupEntrance", screen.transform);
            // The popup's entrance point, 1200 below the anchor.
            entrance.anchoredPosition = new Vector2(0f, -1200f);
            Set(screen, "popup", popup);
            Set(screen, "popupEntrancePosition", entrance);
        }
        else
        {
            RectTransform girl = Ui("Girl", screen.transform);
            girl.gameObject.AddComponent<Image>();
            RectTransform speech = Ui("Speech", screen.transform);
            Text("Message", speech, message);
            RectTransform entrance = Ui("GirlEntrance", screen.transform);
            // The girl's entrance point, 900 left of the anchor.
            entrance.anchoredPosition = new Vector2(-900f, 0f);
            Set(screen, "theGirl", girl.gameObject);
            Set(screen, "speechContainer", speech);
            Set(screen, "theGirlEntrancePosition", entrance);
        }

        // Every screen starts inactive.
        screen.gameObject.SetActive(false);
        return screen;
    }

    /// <summary>
    /// The upper-floor hint: hidden until the tutorial's last step slides it in.
    /// </summary>
    private NotificationPanelHandler MakeNotificationPanel()
    {
        var panel = Ui<NotificationPanelHandler>("NotificationPanel", canvas);
        ((RectTransform)panel.transform).anchoredPosition = new Vector2(0f, 550f);
        Set(panel, "arrowImage", (RectTransform)Ui<Image>("Arrow", panel.transform).transform);
        RectTransform swipe = Ui("SwipeTutorial", panel.transform);
        Text("Message", swipe, "SWIPE DOWN");
        // Both the swipe hint and the whole panel start hidden.
        swipe.gameObject.SetActive(false);
        Set(panel, "swipeTutorial", swipe.gameObject);
        panel.gameObject.SetActive(false);
        return panel;
    }

    /// <summary>
    /// The developer panel (last on the canvas; nothing opens or closes it) and the banner test
    /// buttons.
    /// </summary>
    private void MakeDeveloperPanel()
    {
        var panel = Ui<DeveloperPanelHandler>("DeveloperPanel", canvas);
        panel.versionText = Text("DevVersionText", panel.transform, "Version {0}");

        var products = Ui<Dropdown>("DevProductDropdown", panel.transform);
        Text("Label", products.transform, "Product group (option 0-12 = group 57-69)");
        // Options start at group 57, so option k is group 57 + k. With 70 groups that gives
        // options 0 to 12, as the label says. onValueChanged passes the option index, not the
        // group index.
        for (int i = 57; i < Constants.FirebaseKeys.GROUP_CONFIG.Length; i++)
        {
            ConfigDetails group = Constants.FirebaseKeys.GROUP_CONFIG[i];
            products.options.Add(new Dropdown.OptionData($"{i}: {group.ProductKey} {group.MachineKey} {group.FactoryKey}"));
        }

        products.onValueChanged.AddListener(panel.OnProductChange);

        var floors = Ui<Dropdown>("DevFloorDropdown", panel.transform);
        Text("Label", floors.transform, "Floor (0 = all floors, n = floor n only)");
        // Option 0 is all floors and option n is floor n, so factories must already hold every
        // floor.
        floors.options.Add(new Dropdown.OptionData("All floors"));
        for (int i = 0; i < factories.Count; i++)
        {
            floors.options.Add(new Dropdown.OptionData("Floor " + (i + 1)));
        }

        floors.onValueChanged.AddListener(panel.OnFactoryChange);

        var money = Ui<InputField>("DevMoneyInput", panel.transform);
        Text("Label", money.transform, "Money (empty = 200)");
        money.onEndEdit.AddListener(panel.OnMoneyChange);
        var noAds = Ui<Toggle>("DevNoAdsToggle", panel.transform);
        Text("Label", noAds.transform, "No ads");
        noAds.onValueChanged.AddListener(panel.OnAdsChange);
        var colorToggle = Ui<Toggle>("DevColorToggle", panel.transform);
        Text("Label", colorToggle.transform, "Background colour");
        colorToggle.onValueChanged.AddListener(panel.OnColorPickerChange);

        var picker = Ui<ColorPicker>("DevColorPicker", panel.transform);
        var colorInput = Ui<InputField>("DevColorInput", picker.transform);
        Text("Label", colorInput.transform, "Colour (#RRGGBB)");
        colorInput.onEndEdit.AddListener(html =>
        {
            // Text that does not parse is ignored, and the picker keeps its colour.
            if (ColorUtility.TryParseHtmlString(html, out Color color))
            {
                picker.CurrentColor = color;
            }
        });
        Button("DevColorSaveButton", picker.transform, panel.OnColorPickerSaveTap);
        // The picker starts hidden.
        picker.gameObject.SetActive(false);
        Set(panel, "ColorPicker", picker);

        Button("DevApplyButton", panel.transform, panel.OnApplySettings);
        Button("DevResetButton", panel.transform, panel.OnResetSaveData);

        var banner = Ui<BannerTest>("BannerTest", panel.transform);
        Button("BannerOnButton", banner.transform, banner.BannerOn);
        Button("BannerOffButton", banner.transform, banner.BannerOff);
    }
}
