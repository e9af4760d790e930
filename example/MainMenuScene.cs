/*
 * Builds the main menu scene: a camera rig, the ground, the player's menu ram with two models,
 * three wandering NavMesh rams, chest and item spawning, and the main canvas. The canvas holds the
 * top bar, play and rewards, customisation, colours, leaderboard, achievements and settings.
 * MainMenu gets the UI controller and camera, and Gameplay() is built here as well, its inactive
 * root stored on the menu. Customisation builds the part shop over the player's ModelSwitcher.
 * Achievements yields the achievement assets that both this menu and the gameplay listener use.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using EZCameraShake;
using static Build;

public static partial class Scenes
{
    static void MainMenu()
    {
        GameObject cameraRig = Go("MainMenuCamera", null, new Vector3(0, 3, -8), "MainCamera");
        // The viewport starts at 40% of the screen width and Unity clips it at the right edge, so
        // the camera draws on the right 60% of the screen.
        cameraRig.Add<Camera>(c => c.rect = new Rect(0.4f, 0, 1, 1));
        cameraRig.Add<CameraShaker>();
        cameraRig.Add<Animator>(a =>
        {
            // Each one-second clip fires its named event at its end, at time 1.
            a.AddClip("moveBack", 1f, new AnimationEvent { time = 1f, functionName = "OnChestViewingPosition" });
            a.AddClip("moveFront", 1f, new AnimationEvent { time = 1f, functionName = "OnStandardPosition" });
        });
        cameraRig.Add<MainMenuCamera>();

        // The ground box is centred at y -0.5 with height 1, so its top is at y 0, and objects
        // placed at y 0.5 stand on it.
        Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
        GameObject player = Go("Player", null, new Vector3(0, 0.5f, 0));
        // rams[0] is the model that provides the Wool object and the ModelSwitcher placeholders;
        // both models go to LocalMeshController.
        List<GameObject> rams = new List<GameObject> { RamModel(player.transform, "Ram0"), RamModel(player.transform, "Ram1") };
        // transform.Find searches direct children only, so the model must have a child named
        // "Wool" itself.
        player.Add<MainMenuPlayerController>(p => p.playerChangeableObject = rams[0].transform.Find("Wool").gameObject);
        player.Add<LocalMeshController>(l => l.ramObjects = rams);
        ModelSwitcher modelSwitcher = player.Add<ModelSwitcher>(m => SetModelPlaceholders(m, rams[0].transform));
        for (int i = 0; i < 3; i++)
        {
            // Three agents spaced 6 apart at x -6, 0 and 6, all at z 8, each moving at speed 2.
            GameObject agent = Go("MenuRam" + i, null, new Vector3(-6 + 6 * i, 0.5f, 8));
            agent.Add<NavMeshAgent>(a => a.speed = 2f);
            RamModel(agent.transform, "Ram");
            agent.Add<MainMenuAgent>();
        }

        GameObject dropper = Go("Dropper", null, new Vector3(0, 6, 4));
        // The dropper's only model is an inactive "Bird" child.
        dropper.Add<CharacterSelect>(d => d.models.Add(Go("Bird", dropper.transform).Inactive()));
        Go("ChestSpawner").Add<ChestSpawner>(s => { s.chestPrefab = Prefab("Chest", Chest); s.defaultLocation = new Vector3(0, 3, -4); });
        Go("PlayfabItemMapper").Add<PlayfabItemMapper>(m =>
        {
            m.colorObject = Prefab("ColorItem", () => ChestItem<ColorItemController>("ColorItem"));
            // A chest entry with id "GoldBundle" is mapped to the gold item prefab.
            m.chestContents.Add(new ChestContent { id = "GoldBundle", prefab = Prefab("GoldItem", () => ChestItem<GoldItemController>("GoldItem")) });
        });
        Go("ColorManager").Add<ColorManager>();
        Go("GoldCollider", null, new Vector3(4, 4, -4)).Add<BoxCollider>();

        Canvas canvas = Canvas("MainCanvas");
        Transform c = canvas.transform;
        MainMenuCanvasController ui = canvas.gameObject.Add<MainMenuCanvasController>(u => u.mainCanvas = canvas);
        MainMenu menu = Go("MainMenu").Add<MainMenu>(m => { m.uiController = ui; m.mainMenuCamera = cameraRig; });
        // The gameplay objects are built inside this scene, inactive, and stored on the menu.
        menu.gameplayObjects = Gameplay();

        GameObject top = Ui("TopPanel", c);
        GameObject gold = Ui("GoldPanel", top.transform);
        ui.goldText = Label(gold.transform, "GoldText", "0");
        // The gold panel shares the very same label that the canvas controller keeps as goldText.
        gold.Add<GoldPanel>(g => g.goldAmountText = ui.goldText);
        Ui("GoldUICollider", gold.transform).Add<GoldUICollider>();
        NameDisplay names = Ui("NameDisplay", top.transform).Add<NameDisplay>();
        names.nameText = Label(names.transform, "Name");
        names.trailerText = Label(names.transform, "Trailer");
        Button(names.transform, "ChangeNameButton", "Change name", names.EnableNameChangePrompt);
        // The lambda looks up the dialog singleton and reads the player name at click time, not
        // while the scene is built.
        Button(top.transform, "AccountButton", "Account",
            () => Singleton<DialogCanvasController>.Instance.RequestAccountPanel(PF_PlayerData.PlayerName));
        Button(top.transform, "HideUIButton", "Hide", menu.HideUI);

        ui.playButton = Button(c, "PlayButton", "Play", menu.PlayGame);
        // Play starts disabled, and so does the open-chest button below.
        ui.playButton.interactable = false;

        GameObject rewards = Ui("RewardsPanel", c);
        RewardsPanelController rewardsPanel = rewards.Add<RewardsPanelController>(r =>
        {
            r.filledChestSlot = Sprite("ChestSlotFilled");
            r.emptyChestSlot = Sprite("ChestSlotEmpty");
            r.chestSlots = new List<Image>();
            // Four chest slots, all starting with the empty-slot sprite.
            for (int i = 0; i < 4; i++) r.chestSlots.Add(Image(rewards.transform, "ChestSlot" + i, "ChestSlotEmpty"));
        });
        rewardsPanel.openChestButton = Button(rewards.transform, "OpenChestButton", "Open", rewardsPanel.InitiateChestOpening);
        rewardsPanel.openChestButton.interactable = false;
        ui.rewardsPanel = rewardsPanel;

        Customisation(c, modelSwitcher);
        GameObject colors = Ui("ColorPanel", c);
        colors.Add<ColorPanelController>(p =>
        {
            p.colorDisplayGrid = Ui("Grid", colors.transform);
            p.colorDisplayPrefab = Prefab("ColorDisplay", () =>
            {
                Button b = Button(null, "ColorDisplay");
                Image(b.transform, "Lock", "Lock");
                return b.gameObject;
            });
        });

        // A 600 by 3000 content area scrolls inside a 600 by 500 view, vertically only.
        LeaderboardPanelController leaderboard = Popup<LeaderboardPanelController>(c, "LeaderboardPanel", l =>
        {
            GameObject view = Ui("ScrollView", l.transform, default, new Vector2(600, 500));
            l.leaderboardPanel = Ui("Content", view.transform, default, new Vector2(600, 3000));
            l.contentsTransform = (RectTransform)l.leaderboardPanel.transform;
            l.scrollRect = view.Add<ScrollRect>(s => { s.content = l.contentsTransform; s.viewport = (RectTransform)view.transform; s.horizontal = false; });
            l.ownRankText = Label(l.transform, "OwnRank");
            l.leaderboardEntryImages = new[] { Sprite("EntryLight"), Sprite("EntryDark") };
            l.leaderboardEntryPrefab = Prefab("LeaderboardEntry", () =>
            {
                GameObject e = Ui("LeaderboardEntry", null, default, new Vector2(600, 100));
                e.Add<Image>();
                return e.Add<LeaderboardEntry>(x =>
                {
                    x.positionText = Label(e.transform, "Position");
                    x.nameText = Label(e.transform, "Name");
                    x.trailerText = Label(e.transform, "Trailer");
                    x.valueText = Label(e.transform, "Value");
                }).gameObject;
            });
            Button(l.transform, "CloseButton", "Close", l.Hide);
        });
        Button(c, "LeaderboardButton", "Leaderboard", leaderboard.Show);

        GameObject achievements = Ui("AchievementsPanel", c);
        // Each achievement gets a button named after its asset, with AchievementDisplay showing it
        // on click. The button starts non-interactable with its image hidden.
        foreach (Achievement a in Achievements())
        {
            Button b = Button(achievements.transform, a.name);
            AchievementDisplay display = b.gameObject.Add<AchievementDisplay>(d => d.achievement = a);
            b.onClick.AddListener(display.Display);
            b.interactable = false;
            b.image.enabled = false;
        }

        GameObject settings = Ui("SettingsPanel", c);
        Button music = Button(settings.transform, "MusicButton");
        music.gameObject.Add<StopSoundButton>(s => { s.MusicOnImage = Sprite("MusicOn"); s.MusicOffImage = Sprite("MusicOff"); });
        // The generic overload makes ChangeFontButton itself the button component; the "Label"
        // child created for it is the TMP text found on the next line.
        ChangeFontButton fontButton = Button<ChangeFontButton>(settings.transform, "FontButton", "Font");
        fontButton.text = fontButton.GetComponentInChildren<TMP_Text>();
        fontButton.activeFont = Font("Regular");
        fontButton.pressedFont = Font("Bold");
        ChangeFontToggle fontToggle = Toggle<ChangeFontToggle>(settings.transform, "FontToggle", "Font");
        fontToggle.text = fontToggle.GetComponentInChildren<TMP_Text>();
        fontToggle.activeFont = Font("Regular");
        fontToggle.inactiveFont = Font("Bold");
        // Both ram buttons resolve the LocalMeshController added to the player above.
        Button(settings.transform, "NextRamButton", ">", player.GetComponent<LocalMeshController>().ChangeModelToNext);
        Button(settings.transform, "PreviousRamButton", "<", player.GetComponent<LocalMeshController>().ChangeModelToPrevious);
    }

    /// <summary>The customisation panel: part tabs, arrows, price and buy button, over the menu ram's ModelSwitcher.</summary>
    static void Customisation(Transform parent, ModelSwitcher modelSwitcher)
    {
        GameObject panel = Ui("CustomisationPanel", parent);
        panel.Add<HidingElementsController>();
        panel.Add<ElementHider>();
        CustomizableObjectsController shop = panel.Add<CustomizableObjectsController>(s => s.modelSwitcher = modelSwitcher);
        ToggleGroup tabs = panel.Add<ToggleGroup>();
        // The horns tab starts on without calling its handler, because the listener is attached
        // after isOn is set. Each handler acts only when its tab turns on, so leaving a tab does
        // nothing.
        shop.hornsToggle = Toggle<Toggle>(panel.transform, "HornsTab", "Horns", on => { if (on) shop.ChangeCurrentPartTypeToHorns(); }, true);
        shop.facesToggle = Toggle<Toggle>(panel.transform, "FacesTab", "Faces", on => { if (on) shop.ChangeCurrentPartTypeToFace(); });
        shop.colorsToggle = Toggle<Toggle>(panel.transform, "ColorsTab", "Colors", on => { if (on) shop.ChangeCurrentPartTypeToColors(); });
        // The group is assigned after all three toggles exist, which makes the tabs exclusive.
        foreach (Toggle t in new[] { shop.hornsToggle, shop.facesToggle, shop.colorsToggle }) t.group = tabs;
        GameObject items = Ui("Items", panel.transform);
        items.Add<HidingUIElement>();
        // false steps to the previous item and true to the next.
        Button(items.transform, "PreviousButton", "<", () => shop.CrementCurrentItemId(false));
        Button(items.transform, "NextButton", ">", () => shop.CrementCurrentItemId(true));
        Button buy = Button(items.transform, "BuyButton", "Buy", shop.PurchaseCustomizableObject);
        buy.image.sprite = Sprite("Buy");
        GameObject price = Ui("PricePanel", buy.transform);
        shop.priceText = Label(price.transform, "Price");
        // The buy button's extra component gets bought and too-expensive sprites and the price
        // panel that is built as its child.
        shop.buyButton = buy.gameObject.Add<CustomizableObjectBuyButton>(b =>
        {
            b.boughtImage = Sprite("Bought");
            b.tooExpensiveImage = Sprite("TooExpensive");
            SetField(b, "PricePanel", price);
        });
    }

    /// <summary>
    /// A lazy iterator, so Asset and every callback below run again each time a caller enumerates
    /// it.
    /// </summary>
    static IEnumerable<Achievement> Achievements()
    {
        yield return Asset<IntAchievement>("LeverMaster", a =>
        {
            a.image = Sprite("LeverMaster");
            a.description = "Pull the lever 3 times in one round.";
            a.property = new AchievementProperty<int> { name = "LeverHits" };
            a.greaterThan = true;
            // LeverMaster compares its "LeverHits" property with greaterThan set and a value of 3.
            a.comparisonValue = 3;
        });
        yield return Asset<BoolAchievement>("Champion", a =>
        {
            a.image = Sprite("Champion");
            a.description = "Win a round.";
            a.property = new AchievementProperty<bool> { name = "Won" };
            a.conditionValue = true;
        });
        yield return Asset<IntIntAchievement>("Daredevil", a =>
        {
            a.image = Sprite("Daredevil");
            a.description = "Ram a rival off, fall in yourself and pull the lever, all in one round.";
            // Daredevil gets three conditions, each greaterThan with a value of 1, set through
            // SetField rather than a public field.
            SetField(a, "conditions", new List<Condition>
            {
                new Condition { greaterThan = true, comparisonValue = 1 },
                new Condition { greaterThan = true, comparisonValue = 1 },
                new Condition { greaterThan = true, comparisonValue = 1 }
            });
        });
        yield return Asset<DynamicIntAchievement>("CleanSweep", a =>
        {
            a.image = Sprite("CleanSweep");
            a.description = "Ram off one rival for each opponent in a round.";
            // CleanSweep sets a property name and greaterThan, but no comparison value.
            a.property = new AchievementProperty<int> { name = "Kills" };
            a.greaterThan = true;
        });
    }
}
