/*
 * Sets up the game's scenes in code. Register creates a placeholder clip for every name in clips,
 * then calls RegisterPrefabs, then maps each scene name to a builder. Launcher builds a camera,
 * the shared managers and a sign-in canvas. Managers creates the manager objects and a dialog
 * canvas whose popups all come from Popup, which creates each window inactive before its fields
 * are wired. RamChat and the With extension are small helpers used along the way.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The scenes, laid out as the engine's scene files would: each builder creates the scene's objects with the game's
/// components and sets the fields an Inspector would.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Each name becomes a one-second blank clip, also registered under "Audio/" plus the name.
    /// </summary>
    static readonly string[] clips =
    {
        "ButtonClick", "PopUp", "Transition", "GoldPick", "UnlockChest", "JoinedLobby", "Gong", "MatchEnded", "Tick", "TickGo",
        "DesertMapIntro", "WinterMapIntro", "BlockMap1Intro", "DesertMap", "WinterMap", "BlockMap1", "RamHit", "TreeHit", "PvpHit",
        "DebuffCollected", "PowerUpCollected", "StaminaCollected", "Trapped", "BirdCrapping", "CartRiding", "ExplosionFX",
        "LeverPull", "TileDetachment", "DeathSound1", "DeathSound2", "DeathSound3", "DeathSound4",
    };

    public static void Register()
    {
        // Clips come first, then prefabs, then the scene builders.
        foreach (string c in clips) Clip(c);
        RegisterPrefabs();
        SceneManager.RegisterScene("Launcher", Launcher);
        SceneManager.RegisterScene("SmallMainMenu_quavitia", MainMenu);
        // Since C# 5, each foreach iteration has its own map variable, so each lambda builds its
        // own map.
        foreach (string map in new[] { "DesertMap", "WinterMap", "BlockMap1" }) SceneManager.RegisterScene(map, () => Map(map));
    }

    static void Launcher()
    {
        // The launcher camera sits 10 units back and 1 up, tagged "MainCamera".
        Go("Main Camera", null, new Vector3(0, 1, -10), "MainCamera").Add<Camera>();
        // The managers and dialog canvas are created while the launcher scene is built.
        Managers();

        Canvas canvas = Canvas("LauncherCanvas");
        Transform c = canvas.transform;
        GameObject control = Ui("ControlPanel", c);
        GameObject progress = Ui("ProgressPanel", c).Inactive();
        Label(progress.transform, "Connecting", "Connecting...");
        GameObject intro = Ui("IntroPanel", c).Inactive();
        // The sign-in buttons are given no listeners here. The quit button is added afterwards
        // because its listener needs this Launcher instance.
        Launcher launcher = canvas.gameObject.Add<Launcher>(l =>
        {
            l.debugText = Label(c, "DebugText");
            l.controlPanel = control;
            l.progressPanel = progress;
            l.introPanel = intro.Add<IntroPanel>();
            l.signInWithDeviceID = Button(control.transform, "DeviceIdButton", "Play as guest");
            l.signInWithFB = Button(control.transform, "FacebookButton", "Sign in with Facebook");
            l.signInWithGoogle = Button(control.transform, "GoogleButton", "Sign in with Google");
        });
        Button(control.transform, "QuitButton", "Quit", launcher.QuitGame);
    }

    /// <summary>The managers' root kept across scenes (GameController's parent) with the dialog canvas and its popups.</summary>
    static void Managers()
    {
        Transform root = Go("Managers").transform;
        Go("GameController", root).Add<GameController>();
        Go("AudioManager", root).Add<AudioManager>();
        Go("SceneController", root).Add<PhotonView>().gameObject.Add<SceneController>();
        // FBAuth is created at the scene root, not under the Managers root.
        Go("FBAuth").Add<FBAuth>();

        Canvas canvas = Canvas("DialogCanvas", root);
        Transform d = canvas.transform;
        DialogCanvasController dialogs = canvas.gameObject.Add<DialogCanvasController>();
        // A black shade at 60% alpha, returned through With so the assignment keeps the Image.
        Image shade = Image(d, "Shade").With(i => i.color = new Color(0, 0, 0, 0.6f));
        // The click handler is wired before the shade is hidden; the shade starts inactive.
        shade.gameObject.Add<Button>().onClick.AddListener(dialogs.ShadeClicked);
        shade.gameObject.SetActive(false);
        dialogs.shade = shade;

        // The popup's component exists before the callback runs, so the callback can build
        // children under p.transform and assign them.
        dialogs.confirmPrompt = Popup<ConfirmationPromptController>(d, "ConfirmPrompt", p =>
        {
            p.title = Label(p.transform, "Title");
            p.message = Label(p.transform, "Message");
            p.confirmButton = Button(p.transform, "YesButton", "Yes");
            p.denyButton = Button(p.transform, "NoButton", "No");
        });
        dialogs.errorPrompt = Popup<ErrorPromptController>(d, "ErrorPrompt", p =>
        {
            p.title = Label(p.transform, "Title");
            p.body = Label(p.transform, "Body");
            p.close = Button(p.transform, "CloseButton", "Close");
        });
        dialogs.infoDialog = Popup<InfoDialog>(d, "InfoDialog", p =>
        {
            p.gameObject.Add<Image>();
            p.gameObject.Add<Button>();
            p.title = Label(p.transform, "Title");
            p.body = Label(p.transform, "Body");
        });
        dialogs.namePrompt = Popup<NamePromptController>(d, "NamePrompt", p =>
        {
            p.inputField = Input(p.transform, "NameInput");
            p.confirmationButton = Button(p.transform, "ConfirmButton", "OK", p.Confirm);
        });
        dialogs.gameModePanel = Popup<GameModePanel>(d, "GameModePanel", p =>
        {
            p.deathmatchButton = Button(p.transform, "DeathmatchButton", "Deathmatch");
            p.ramRoyaleButton = Button(p.transform, "RamRoyaleButton", "Ram Royale");
        });
        // Both achievement views are filled by the same AchievementView method: name label, image
        // and description.
        dialogs.achievementView = Popup<AchievementView>(d, "AchievementView", AchievementView);
        dialogs.smallAchievementView = Popup<AchievementView>(d, "SmallAchievementView", AchievementView);

        GameObject account = Ui("AccountPanel", d).Inactive();
        dialogs.accountPanel = account.Add<AccountPanelController>(p =>
        {
            p.nameText = Label(account.transform, "Name");
            p.googleButton = Button(account.transform, "GoogleButton", "Link with Google");
            p.facebookButton = Button(account.transform, "FacebookButton", "Link with Facebook");
        });
        // This button and the close button come after the panel component is assigned, because
        // both bind to dialogs.accountPanel.
        Button(account.transform, "ChangeNameButton", "Change name", dialogs.accountPanel.EnableNameChangePrompt);
        Button(account.transform, "CloseButton", "Close", dialogs.accountPanel.Hide);

        GameObject loading = Ui("LoadingPrompt", d).Inactive();
        dialogs.loadingPrompt = loading.Add<LoadingPromptController>(l => l.spinner = Image(loading.transform, "Spinner", "Spinner"));
        GameObject fade = Ui("Transitional", d).Inactive();
        // The fade Image sits on the same inactive object as its controller, and the fade time is
        // 0.5 seconds.
        dialogs.transitional = fade.Add<TransitionalController>(t => { t.fadeImage = fade.Add<Image>(); t.fadeTime = 0.5f; });

        RamChat(d);
    }

    static void AchievementView(AchievementView v)
    {
        v.orderName = Label(v.transform, "Name");
        v.image = Image(v.transform, "Image");
        v.description = Label(v.transform, "Description");
    }

    /// <summary>
    /// The object is deactivated before the component is added, so its Awake and OnEnable have not
    /// run when set assigns the fields.
    /// </summary>
    static T Popup<T>(Transform parent, string name, System.Action<T> set) where T : PopupWindow
    {
        GameObject go = Ui(name, parent).Inactive();
        T p = go.Add<T>();
        set(p);
        return p;
    }

    /// <summary>The chat: RamChat with its panel, message area, input and send button.</summary>
    static void RamChat(Transform parent)
    {
        GameObject chat = Ui("RamChat", parent);
        GameObject panel = Ui("MainPanel", chat.transform, default, new Vector2(500, 300));
        GameObject text = Ui("TextPanel", panel.transform, default, new Vector2(500, 240));
        // The input field's text component is a legacy Text child named "Text" under the input
        // object.
        InputField input = Ui("MessageInput", panel.transform).Add<Image>().gameObject.Add<InputField>(f => f.textComponent = UiText(f.transform, "Text"));
        RamChat ramChat = chat.Add<RamChat>(r =>
        {
            r.chatAppId = "local";
            r.chatAppVersion = "1.0";
            // UiText returns the child Text, so .transform.parent.gameObject hands back the
            // "ChatMessage" root as the prefab.
            r.ChatMessageInstancePrefab = Prefab("ChatMessage", () => UiText(Ui("ChatMessage", null).transform, "Text").transform.parent.gameObject);
            r.TextPanel = text;
            r.MainPanel = panel;
            r.MessageInputField = input;
        });
        // The send button is wired after RamChat exists, since its listener is
        // ramChat.SendInputMessage.
        ramChat.SendButton = Button(panel.transform, "SendButton", "Send", ramChat.SendInputMessage);
    }

    /// <summary>
    /// Runs set on any value and returns that same value, allowing inline configuration inside an
    /// expression.
    /// </summary>
    public static T With<T>(this T c, System.Action<T> set) { set(c); return c; }
}
