/*
 * Builds the in-match objects under one "Gameplay" root that starts inactive. These are the
 * GameplayController with its human and bot ram prefabs, the achievement listener, and a gameplay
 * canvas holding the lobby, controls, timer, money and experience bars, end-of-round screen, stats
 * popup, HUD, tutorial and small status widgets. Gameplay returns that root, and MainMenu stores
 * it as its gameplayObjects. Lobby and EndRound build their own sub-trees and hand back the
 * component the canvas controller keeps. Ram builds one prefab for both player and bot and
 * branches only at the end, where the bot takes BotManager and MoveTo and the human takes a dash
 * ability and InputHandler.
 */
using System.Linq;
using CommandPattern;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Build;

public static partial class Scenes
{
    /// <summary>The gameplay objects, asleep in the main menu until a game mode is chosen: their root is kept across the maps.</summary>
    static GameObject Gameplay()
    {
        // Everything built under this root is inactive in the hierarchy, so its components do not
        // get Awake or OnEnable until the root is activated.
        Transform root = Go("Gameplay").Inactive().transform;
        // The factory gives this resource one object carrying both a PhotonView and a
        // ParticleSystem.
        Resource("RamHitParticleSystem", () => Go("RamHitParticleSystem").Add<PhotonView>().gameObject.Add<ParticleSystem>().gameObject);
        GameplayController gc = Go("GameplayController", root).Add<PhotonView>().gameObject.Add<GameplayController>(g =>
        {
            // Both prefabs come from the same Ram builder; the flag only decides the bot-specific
            // tail and the object name.
            g.playerPrefab = Resource("Ram", () => Ram(false));
            g.botPrefab = Resource("Bot", () => Ram(true));
            // These are the same three names that Register maps to scene builders.
            g.maps = new[] { "DesertMap", "WinterMap", "BlockMap1" };
        });
        // Achievements() is a lazy iterator; ToList runs it once here, and MainMenu runs it again
        // for its own display buttons.
        Go("PlayerAchievementListener", root).Add<PhotonView>().gameObject.Add<PlayerAchievementListener>(l => l.achievements = Achievements().ToList());

        Canvas canvas = Canvas("GameplayCanvas", root);
        Transform c = canvas.transform;
        GameplayCanvasController ui = canvas.gameObject.Add<GameplayCanvasController>();
        canvas.gameObject.Add<EasingFunctionsHolder>(e =>
        {
            // Rises past the target to 1.1 at time 0.7, then settles back to 1 at time 1.
            e.blizzardEase = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.7f, 1.1f), new Keyframe(1, 1));
            // The mirror of the curve above: it dips to -0.1 at time 0.3 before climbing to 1.
            e.reverseBlizzardEase = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, -0.1f), new Keyframe(1, 1));
        });
        // The lobby receives the controller so its add-bot button and mode toggle can call
        // straight into it.
        ui.lobby = Lobby(c, gc);

        ui.controlPanel = Ui("Controls", c);
        GameObject joystick = Ui("Joystick", ui.controlPanel.transform, new Vector2(-700, -300), new Vector2(300, 300));
        ((RectTransform)joystick.transform).pivot = Vector2.zero;
        joystick.Add<Image>(i => i.sprite = Sprite("JoystickBase"));
        Image(joystick.transform, "Knob", "JoystickKnob");
        joystick.Add<VJoy>();
        // Slider and ManaBar end up on the same "ManaBar" object, and only the ManaBar is kept.
        ui.manaBar = Ui("ManaBar", ui.controlPanel.transform).Add<Slider>().gameObject.Add<ManaBar>();
        Button(ui.controlPanel.transform, "StatsButton", "Stats", ui.ShowStats);

        ui.timer = Ui("Timer", c);
        ui.timerText = Label(ui.timer.transform, "TimerText", "0:00");
        ui.moneyPanel = MoneyPanel(c);
        GameObject exp = Ui("ExperienceBar", c);
        // displaySlider is assigned an Image named "Fill", not a Slider.
        ui.experienceBar = exp.Add<ExperienceBarController>(e =>
        {
            e.displaySlider = Image(exp.transform, "Fill", "ExperienceFill");
            UiText(exp.transform, "Level");
            // The UI particle system is added disabled. The plain ParticleSystem added next sits
            // on the same object.
            e.uiPS = Ui("LevelUpParticles", exp.transform).Add<UIParticleSystem>(p => p.enabled = false);
            e.levelUpParticleSystem = e.uiPS.gameObject.Add<ParticleSystem>();
        });
        ui.endRoundUI = EndRound(c);

        // The stats popup is created inactive, and KillsPanelControler is attached inside the
        // callback, so the GetComponent call below finds it.
        PopupWindow stats = ui.stats = Popup<PopupWindow>(c, "Stats", p => p.gameObject.Add<KillsPanelControler>());
        Button(stats.transform, "CloseButton", "Close", ui.HideStats);
        GameObject hud = Ui("HUD", c);
        hud.Add<GUIManager>(g =>
        {
            g.KillsPanel = stats.GetComponent<KillsPanelControler>();
            g.playerNameList = Label(stats.transform, "Names");
            g.playerKillsList = Label(stats.transform, "Kills");
            g.playerDeathsList = Label(stats.transform, "Deaths");
            g.ClimbButton = Ui("ClimbButtons", hud.transform).Inactive();
            // ToArray forces creation in this order, so sideButtons[0] is Left and sideButtons[1]
            // is Right, both inside the inactive ClimbButtons object.
            g.sideButtons = new[] { "Left", "Right" }.Select(side =>
            {
                GameObject b = Ui(side + "Button", g.ClimbButton.transform);
                Image(b.transform, "Filler");
                // Each SideButton gets its own fresh pressed and released events rather than
                // sharing instances.
                return b.Add<SideButton>(s => { s.OnButtonPressed = new UnityEvent(); s.OnButtonReleased = new UnityEvent(); });
            }).ToArray();
            g.PowerUpTimer = Ui("PowerUpTimer", hud.transform).Inactive();
            g.PowerUpTimer.Add<Slider>();
            g.PowerUpTimer.Add<PowerUpTimer>();
            Label(g.PowerUpTimer.transform, "Name");
            // The blind mask starts hidden, as the climb buttons and power-up timer above do.
            g.BlindMask = Image(hud.transform, "BlindMask").gameObject.Inactive();
        });

        // The tutorial starts inactive. Its full-size Button, added below without a targetGraphic,
        // calls HideTutorial on any click on the panel.
        GameObject tutorial = Ui("Tutorial", c).Inactive();
        tutorial.Add<Image>();
        tutorial.Add<PopupWindowController>();
        ui.tutorial = tutorial.Add<Tutorial>(t =>
        {
            t.leftArrow = Image(tutorial.transform, "LeftArrow", "Arrow");
            t.rightArrow = Image(tutorial.transform, "RightArrow", "Arrow");
            t.middleText = Image(tutorial.transform, "MiddleText", "TutorialText");
        });
        tutorial.Add<Button>().onClick.AddListener(ui.HideTutorial);

        ui.playerCanvasContainer = Ui("PlayerCanvases", c);
        ui.playerCanvasPrefab = Prefab("PlayerCanvas", () =>
        {
            // Built with no parent, so the prefab stays outside the gameplay canvas; instances are
            // meant to go under playerCanvasContainer.
            GameObject p = Ui("PlayerCanvas", null);
            return p.Add<PlayerCanvas>(x => x.nameText = Label(p.transform, "Name")).gameObject;
        });
        Ui("RamChatHolder", c);
        GameObject ping = Ui("PingIndicator", c);
        Label(ping.transform, "Ping");
        // The warning label starts inactive and shows "Bad connection".
        ping.Add<PingIndicator>(p => p.warningText = Label(ping.transform, "Warning", "Bad connection").gameObject.Inactive());
        Ui("ProgressText", c).Add<ProgressText>();
        UiText(Ui("IngameConsole", c).Add<IngameConsole>().transform, "Text");
        return root.gameObject;
    }

    /// <summary>The lobby: four player slots (border with the showcase render, badge with the name), ready, model and bot buttons, the mode toggle.</summary>
    static LobbyManager Lobby(Transform parent, GameplayController gc)
    {
        GameObject lobby = Ui("Lobby", parent);
        lobby.Add<PhotonView>();
        LobbyManager l = lobby.Add<LobbyManager>(m =>
        {
            m.readySprite = Sprite("ReadyBadge");
            m.unreadySprite = Sprite("UnreadyBadge");
            // Four slots placed at x = -600 + 400 * i, giving -600, -200, 200 and 600, each
            // starting inactive.
            m.playerShowcases = Enumerable.Range(0, 4).Select(i =>
            {
                GameObject slot = Ui("Slot" + i, lobby.transform, new Vector2(-600 + 400 * i, 0)).Inactive();
                slot.Add<PlayerShowcaseController>();
                // The showcase RawImage is a child "Render" of the slot's "Border" image.
                Ui("Render", Image(slot.transform, "Border", "SlotBorder").transform).Add<RawImage>();
                // The name label sits inside the badge image, which starts with the unready
                // sprite.
                Label(Image(slot.transform, "Badge", "UnreadyBadge").transform, "Name");
                return slot;
            }).ToArray();
        });
        l.readyButton = Button(lobby.transform, "ReadyButton", "Ready", l.ToggleReady);
        // The button's own image shows "ReadyOff", and its sprite state names "ReadyOn" as the
        // pressed sprite.
        l.readyButton.image.sprite = Sprite("ReadyOff");
        l.readyButton.spriteState = new SpriteState { pressedSprite = Sprite("ReadyOn") };
        // The lambda captures gc, and each click calls AddBot(true).
        l.addBotButton = Button(lobby.transform, "AddBotButton", "Add bot", () => gc.AddBot(true));
        Button(lobby.transform, "PreviousModelButton", "<", l.ChangeLocalModelToPrevious);
        Button(lobby.transform, "NextModelButton", ">", l.ChangeLocalModelToNext);
        // Deathmatch starts on, and because the listener is added after isOn is set,
        // DeathmatchStateChanged is not called for this starting value.
        Toggle<Toggle>(lobby.transform, "DeathmatchToggle", "Deathmatch", gc.DeathmatchStateChanged, true);
        return l;
    }

    /// <summary>The end-of-round screen: its popup panel with the podium, gold, rank points, rank change and countdown.</summary>
    static EndRoundUI EndRound(Transform parent)
    {
        GameObject end = Ui("EndRoundUI", parent);
        end.Add<Image>();
        end.Add<PopupWindowController>();
        Transform panel = Ui("Panel", end.transform).Add<PopupWindow>().transform;
        // The rank-points panel starts inactive inside the popup panel.
        GameObject score = Ui("ScorePanel", panel).Inactive();
        return end.Add<EndRoundUI>(e =>
        {
            // Range(1, 3) yields 1, 2 and 3, so the podium entries are Place1 to Place3, in that
            // order.
            e.leaderboardEntries = Enumerable.Range(1, 3).Select(i =>
            {
                GameObject entry = Ui("Place" + i, panel);
                Label(entry.transform, "Name");
                // Each entry's UIParticleSystem is added disabled to the entry object itself.
                return entry.Add<EndRoundLeaderboardEntry>(x => x.uiPS = entry.Add<UIParticleSystem>(p => p.enabled = false));
            }).ToArray();
            e.moneyPanel = MoneyPanel(panel);
            e.scorePanel = score.Add<EndroundScorePanel>(s => s.scoreText = Label(score.transform, "RankPoints"));
            e.rankChangeText = Label(panel, "RankChange");
            e.timerText = Label(panel, "Countdown");
        });
    }

    static MoneyPanel MoneyPanel(Transform parent)
    {
        GameObject panel = Ui("MoneyPanel", parent);
        return panel.Add<MoneyPanel>(m => m.moneyText = Label(panel.transform, "Money", "0"));
    }

    /// <summary>A ram prefab as PlayerManager needs it; the human steers with InputHandler and dashAbility, the bot with BotManager and MoveTo.</summary>
    static GameObject Ram(bool bot)
    {
        // Both the human and the bot prefab are tagged "Player".
        GameObject ram = Go(bot ? "Bot" : "Ram", null, default, "Player");
        ram.Add<PhotonView>();
        ram.Add<PhotonTransformView>();
        // A 100 kg body with drag 1 and frozen rotation, so collisions push the ram but never tip
        // it.
        ram.Add<Rigidbody>(r => { r.mass = 100; r.drag = 1; r.constraints = RigidbodyConstraints.FreezeRotation; });
        ram.Add<BoxCollider>(b => b.size = new Vector3(1, 1, 1.4f));
        // The trigger box is 0.2 wider and 0.2 longer than the solid box above, reaching 0.1 past
        // it on each side, front and back.
        ram.Add<BoxCollider>(b => { b.size = new Vector3(1.2f, 1, 1.6f); b.isTrigger = true; });
        ram.Add<DashCommandReceiver>();
        ram.Add<PlayerModelController>(m =>
        {
            // Five model prefabs, RamModel0 to RamModel4, built from RamModel output passed
            // through Ragdoll.
            m.ramPrefabs = Enumerable.Range(0, 5).Select(i => Prefab("RamModel" + i, () => Ragdoll(RamModel(null, "Ram" + i)))).ToList();
            m.footprintCreatorPrefab = Prefab("FootprintCreator", () => Go("FootprintCreator"));
        });
        ram.Add<PlayerManager>(p => { p.isBot = bot; p.HitParticleSystem = Prefab("HitParticles", () => Go("HitParticles").Add<ParticleSystem>().gameObject); });
        // PowerUpManager and its inactive power-up children are added after PlayerManager; a bot
        // gets no ControlSwap entry.
        PowerUps(ram, bot);
        ram.Add<PlayerCollisionHandler>();
        ram.Add<CollisionHandler>();
        // The ram's visible model is a child "Look", and it is handed to the ModelSwitcher
        // placeholders.
        GameObject look = RamModel(ram.transform, "Look");
        ram.Add<ModelSwitcher>(s => SetModelPlaceholders(s, look.transform));
        // The showcase camera sits 1 up and 3 forward in local space and renders into its own 256
        // by 256 texture with a 16-bit depth buffer.
        Go("ShowcaseCamera", ram.transform, new Vector3(0, 1, 3)).Add<Camera>(c => c.targetTexture = new RenderTexture(256, 256, 16) { name = "Showcase" })
            .gameObject.Add<ShowcaseCameraController>();
        Go("Shockwave", ram.transform).Add<ShockwaveController>(w =>
        {
            w.holderRigidbody = ram.GetComponent<Rigidbody>();
            // The chained assignment makes both fields share one linear curve running from (0,0)
            // to (1,1).
            w.widthHeightCurve = w.depthCurve = AnimationCurve.Linear(0, 0, 1, 1);
            w.maxScale = new Vector3(2, 1, 1);
        });
        // A bot returns here with BotManager and MoveTo, so it has no dash indicator, dashAbility
        // or InputHandler.
        if (bot)
        {
            ram.Add<BotManager>();
            ram.Add<MoveTo>();
            return ram;
        }
        // The indicator starts inactive and is passed to dashAbility, with PlayerManager from this
        // same object set as its owner.
        GameObject indicator = Go("DashIndicator", ram.transform).Inactive();
        ram.Add<dashAbility>(d =>
        {
            d.Owner = ram.GetComponent<PlayerManager>();
            d.DashIndicator = indicator;
            d.MinDistance = 2; d.MaxDistance = 6; d.DistanceAddingStep = 4;
            d.MinSpeed = 10; d.SpeedAddingStep = 10; d.CooldownDuration = 1;
        });
        ram.Add<InputHandler>();
        return ram;
    }
}
