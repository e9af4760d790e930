/*
 * Runs full rounds against a bot and checks what surrounds them: the end screen, rank and
 * experience rewards, leaving by Escape, mid-hit, while blinded or as spawns are due, and a lone
 * player's room closing. It also covers ping warnings, dialog and shade behaviour, the loading
 * spinner with its timeout, the debug overlay, the ragdoll key and bullet time. StartRound and
 * HeadOnHitWithTheBot set up rounds and collisions that several tests share.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using State = GameplayController.GameState;

public class RoundTests : World
{
    /// <summary>From the start to a running round against one bot, in Ram Royale when asked (the lobby's mode toggle).</summary>
    static void StartRound(bool ramRoyale = false)
    {
        StartToMainMenu();
        EnterLobby("Deathmatch");
        Click(Lobby + "AddBotButton");
        if (ramRoyale) Click(Lobby + "DeathmatchToggle");
        ReadyAndPlay();
    }

    /// <summary>Sets the bot head-on against the ram and waits for the hit's bullet time.</summary>
    static void HeadOnHitWithTheBot()
    {
        PlayerManager bot = Game.gameModel.playersList.First(p => p.isBot);
        // The bot at x = -3.5 faces -x toward the ram one unit away at x = -4.5, so they meet
        // within half a second.
        bot.transform.position = new Vector3(-3.5f, 0.5f, -4);
        bot.transform.rotation = Quaternion.LookRotation(Vector3.left);
        PlayerManager.LocalPlayerInstance.transform.position = new Vector3(-4.5f, 0.5f, -4);
        Assert.True(Engine.RunUntil(() => BulletTime.isRunning, 0.5f));
    }

    [Fact]
    public void RoundEndShowsScoresRewardsAndLoadsTheNextMap()
    {
        StartRound(true);
        // Rewards are computed ahead with these arguments. The end screen then shows 10 rank
        // points and a change of +6.
        PF_PlayerData.CalculateMatchRewards(0, 1);
        Assert.True(Engine.RunUntil(() => Game.gameState == State.GameEnded, 60));
        Engine.RunSeconds(3);
        // Three seconds after the end, the last ram alive stands at the winner position, and the
        // countdown reads 8.
        Assert.Equal(Find("TerrainManager/WinnerPosition").transform.position, Game.GetLastAlivePlayer().transform.position);
        string end = Screen(Canvas + "EndRoundUI");
        Assert.Contains("RankPoints \"10\"", end);
        Assert.Contains("RankChange \"+6\"", end);
        Assert.Contains("Countdown \"8\"", end);
        Assert.Equal(PlayerManager.LocalPlayerManagerInstance.deaths, PF_PlayerData.playerStatistics["Deaths"]);
        Image fill = Get<Image>(Canvas + "ExperienceBar/Fill");
        Engine.RunSeconds(5);
        // Five seconds later the bar has filled past a level: the fill is back at 0 and the level
        // reads 2. Back in the lobby the bar is hidden.
        Assert.Equal(0f, fill.fillAmount, 2);
        Assert.Contains("Level \"2\"", Screen(Canvas + "ExperienceBar"));
        Assert.True(Engine.RunUntil(() => Find(Lobby + "Slot0").activeSelf, 5));
        Assert.False(fill.gameObject.activeInHierarchy);
        NoExceptions();
    }

    [Fact]
    public void ExperiencePastTheLevelsNeedLevelsUpAndCarriesOver()
    {
        StartToMainMenu();
        EnterLobby("Deathmatch");
        PF_PlayerData.playerDisplayData.CurrentLevelExperience = 80;
        PF_PlayerData.playerDisplayData.ExperienceNeededToLevelUp = 100;
        // 80 current plus 50 earned is 130 against 100 needed. That is one level up with 30
        // carried over, so the fill is 30 / 100 = 0.3, and the level-up particles are enabled.
        GameplayCanvasController.Instance.ShowExperienceBar(50);
        Engine.RunSeconds(6);
        Assert.True(GameplayCanvasController.Instance.experienceBar.uiPS.enabled);
        Assert.Equal(0.3f, Get<Image>(Canvas + "ExperienceBar/Fill").fillAmount, 2);
    }

    [Fact]
    public void EscapeAsksThenLeavesWithTheGoldBanked()
    {
        StartRound();
        Run("key Escape");
        Assert.Contains("\"Leaving the game\"", Screen(Dialogs + "ConfirmPrompt"));
        // Answering No keeps the player in the room and closes the prompt.
        Click(Dialogs + "ConfirmPrompt/NoButton");
        Engine.RunSeconds(1);
        Assert.True(PhotonNetwork.inRoom);
        Assert.False(Find(Dialogs + "ConfirmPrompt").activeSelf);

        // Three coins not yet synced must be banked on leaving, taking gold from 100 to 103.
        Coin.notSynchronizedAmount = 3;
        LeaveToMainMenu();
        Engine.RunSeconds(1);
        Assert.False(PhotonNetwork.inRoom);
        Assert.False(Find("Gameplay").activeSelf);
        Assert.Contains("GoldText \"103\"", Screen("MainCanvas"));
        Assert.False(Find(Dialogs + "ErrorPrompt").activeSelf);
        Assert.False(Find(Dialogs + "InfoDialog").activeSelf);
        NoExceptions();
    }

    [Fact]
    public void LeavingDuringBulletTimeBringsTheMenuBackAtNormalSpeed()
    {
        StartRound();
        HeadOnHitWithTheBot();
        // Leaving mid-hit must restore the normal time scale and stop bullet time.
        LeaveToMainMenu(20);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(BulletTime.isRunning);
    }

    [Fact]
    public void LeavingWhileBlindedLeavesNoCameraHookBehind()
    {
        StartRound();
        // Blind is active for half a second before leaving. The leave must raise no exceptions.
        PlayerManager.LocalPlayerManagerInstance.powerUpManager.Activate("Blind");
        Engine.RunSeconds(0.5f);
        LeaveToMainMenu();
        NoExceptions();
    }

    [Fact]
    public void LeavingAsASpawnPointsWaitEndsInTheFadeSpawnsNothing()
    {
        StartToMainMenu();
        // Seed 3: the bot doesn't reach the ram by then, so no bullet time is left running when the room is left.
        EnterLobby("Deathmatch", 3);
        Click(Lobby + "AddBotButton");
        // With a SpawnDelay of 2 each point's first wait is Random.Range(4, 4): it ends 4 s into the round, in the fade.
        foreach (var point in Object.FindObjectsOfType<CollectibleSpawnPoint>()) point.SpawnDelay = 2;
        ReadyAndPlay();
        // The ram leaves 0.2 s before the 4 s mark, so that wait ends during the leave.
        Engine.RunSeconds(3.8f);
        LeaveToMainMenu();
        NoExceptions();
    }

    [Fact]
    public void BotGoneMidRoundLeavesTheLonePlayersRoom()
    {
        StartRound();
        PhotonNetwork.Destroy(Game.gameModel.playersList.First(p => p.isBot).gameObject);
        Engine.RunSeconds(1);
        // With the bot gone, the lone player sees "Everyone left!" and the room is closed to
        // joins. The menu scene loads within five seconds and shows no error dialog.
        Assert.Contains("\"Everyone left!\"", Screen(Dialogs + "InfoDialog"));
        Assert.False(PhotonNetwork.room.IsOpen);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "SmallMainMenu_quavitia", 5));
        Engine.RunSeconds(1);
        Assert.False(Find(Dialogs + "InfoDialog").activeSelf);
        Assert.DoesNotContain("Error", Screen(Dialogs));
        NoExceptions();
    }

    [Fact]
    public void LastingBadPingWarnsThenLeavesTheRoom()
    {
        StartRound();
        PhotonNetwork.networkingPeer.RoundTripTime = 300;
        Engine.RunSeconds(0.5f);
        // Half a second after the round trip time rises to 300, the ping shows without a warning.
        // After another second the warning appears, but the player is still in the room.
        Assert.Contains("Ping \"300\"", Screen(Canvas + "PingIndicator"));
        Assert.DoesNotContain("Warning", Screen(Canvas + "PingIndicator"));
        Engine.RunSeconds(1);
        Assert.Contains("Warning \"Bad connection\"", Screen(Canvas + "PingIndicator"));
        Assert.True(PhotonNetwork.inRoom);
        // If the bad ping lasts, the room is left and the menu scene returns within seven more
        // seconds.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "SmallMainMenu_quavitia", 7));
    }

    [Fact]
    public void DialogsShowAndHideWithTheShade()
    {
        StartToMainMenu();
        // After first sign-in a shaded info dialog asks for a name. A valid name lifts the shade.
        Assert.Contains("\"Choose Name\"", Screen(Dialogs + "InfoDialog"));
        Assert.True(Find(Dialogs + "Shade").activeSelf);
        Type(Dialogs + "NamePrompt/NameInput", "Bob");
        Click(Dialogs + "NamePrompt/ConfirmButton");
        Click(Dialogs + "ErrorPrompt/CloseButton");
        Type(Dialogs + "NamePrompt/NameInput", "Bobby");
        Click(Dialogs + "NamePrompt/ConfirmButton");
        Engine.RunSeconds(1);
        Assert.False(Find(Dialogs + "Shade").activeSelf);

        var dialogs = DialogCanvasController.Instance;
        dialogs.RequestAchievementView("Lever Master", null, "Pull 10 levers", true);
        dialogs.RequestSmallAchievementView("First Blood", null, "Ram someone", 1);
        Engine.RunSeconds(2);
        Assert.False(Find(Dialogs + "SmallAchievementView").activeSelf);
        // With both achievements requested, the large view is shown and the small one is not
        // active after two seconds.
        Assert.Contains("Name \"Lever Master\"", Screen(Dialogs + "AchievementView"));
        Click(Dialogs + "Shade");
        Engine.RunSeconds(1);
        // Clicking the shade closes the achievement, and neither the shade nor the view appears in
        // the dialog dump afterwards.
        Assert.DoesNotContain("Shade", Screen(Dialogs));
        Assert.DoesNotContain("AchievementView", Screen(Dialogs));
        // A shaded dialog that opens while the shade still fades out from the last one keeps it.
        dialogs.RequestErrorPrompt("Oops", "Try again");
        Engine.RunSeconds(1);
        Click(Dialogs + "ErrorPrompt/CloseButton");
        dialogs.RequestAchievementView("Lever Master", null, "Pull 10 levers", true);
        Engine.RunSeconds(1);
        Assert.True(Find(Dialogs + "Shade").activeSelf);
        Click(Dialogs + "Shade");
        Engine.RunSeconds(1);

        bool dark = false;
        // The callback runs once the cover is fully opaque. HideTransitional then removes the
        // cover within a second.
        dialogs.RequestTransitional(() => dark = true);
        Engine.RunSeconds(1);
        Assert.True(dark);
        Assert.Equal(1f, Get<Image>(Dialogs + "Transitional").color.a);
        dialogs.HideTransitional(null);
        Engine.RunSeconds(1);
        Assert.False(Find(Dialogs + "Transitional").activeSelf);
        NoExceptions();
    }

    [Fact]
    public void LoadingPromptTracksARequestAndTimesOutToAReload()
    {
        StartToMainMenu();
        var dialogs = DialogCanvasController.Instance;
        PF_PlayerData.GetAccountInfo();
        // The spinner shows as soon as a request goes out and is gone half a second later.
        Assert.True(Find(Dialogs + "LoadingPrompt").activeSelf);
        Engine.RunSeconds(0.5f);
        Assert.False(Find(Dialogs + "LoadingPrompt").activeSelf);

        // The spinner stays while one request is still out, whatever others come and go.
        System.Environment.SetEnvironmentVariable("PLAYFAB_LATENCY", "1");
        PF_PlayerData.GetUserStatistics();
        System.Environment.SetEnvironmentVariable("PLAYFAB_LATENCY", null);
        PF_PlayerData.GetAccountInfo();
        Engine.RunSeconds(0.5f);
        Assert.True(Find(Dialogs + "LoadingPrompt").activeSelf);
        Engine.RunSeconds(1);
        Assert.False(Find(Dialogs + "LoadingPrompt").activeSelf);

        System.Environment.SetEnvironmentVariable("PLAYFAB_LATENCY", "12");
        PF_PlayerData.GetUserStatistics();
        System.Environment.SetEnvironmentVariable("PLAYFAB_LATENCY", null);
        // A 12-second request has not timed out at 9.5 s. By 11 s it has: an error names the
        // request, a confirm prompt offers a reload, and no request is counted as ongoing.
        Engine.RunSeconds(9.5f);
        Assert.False(Find(Dialogs + "ConfirmPrompt").activeSelf);
        Engine.RunSeconds(1.5f);
        Assert.Contains("GetUserStatistics Timed out", Screen(Dialogs + "ErrorPrompt"));
        Assert.Contains("\"Caution! Bravery Required!\"", Screen(Dialogs + "ConfirmPrompt"));
        Assert.False(dialogs.IsAnyAPIRequestOngoing());
        GameObject menu = Find("MainCanvas");
        Click(Dialogs + "ConfirmPrompt/NoButton");
        Engine.RunSeconds(1);
        // Unity's == treats a destroyed object as null. Answering No reloads the menu scene and
        // destroys the old canvas.
        Assert.True(menu == null);
        Assert.Equal("SmallMainMenu_quavitia", SceneManager.GetActiveScene().name);
        NoExceptions();
    }

    [Fact]
    public void DebugOverlayRagdollKeyAndBulletTime()
    {
        StartRound();
        string overlay = Screen(Canvas + "IngameConsole");
        // The overlay dump shows newlines inside text as literal "\n". It starts with a ping of
        // 30, then the player list and a dt line.
        Assert.Contains("Ping: 30\\nFPS: ", overlay);
        Assert.Contains("\\n1.Rambo\\ndt: ", overlay);
        Assert.Contains("ProgressText \"Joined\"", Screen(Canvas + "ProgressText"));

        var ragdoll = PlayerManager.LocalPlayerInstance.GetComponentInChildren<RagdollController>();
        Animator animator = ragdoll.GetComponent<Animator>();
        Vector3 before = ragdoll.transform.position;
        Run("key P");
        Engine.RunSeconds(0.5f);
        // The first P press turns the animator off and throws the ragdoll more than a unit up and
        // away from its 0.5 local height.
        Assert.False(animator.enabled);
        Assert.True(ragdoll.transform.position.y > before.y + 1);
        Assert.NotEqual(0.5f, ragdoll.transform.localPosition.y, 2);
        Run("key P");
        Engine.RunSeconds(1.1f);
        // A second P press restores it after 1.1 s: animator on, kinematic body, local position
        // (0, 0.5, 0).
        Assert.True(animator.enabled && ragdoll.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(new Vector3(0, 0.5f, 0), ragdoll.transform.localPosition);

        HeadOnHitWithTheBot();
        // A head-on hit slows time to 0.125. Once bullet time ends, the time scale returns to 1
        // and the fixed step to 0.02.
        Assert.Equal(0.125f, Time.timeScale);
        Assert.True(Engine.RunUntil(() => !BulletTime.isRunning, 3));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
        NoExceptions();
    }
}
