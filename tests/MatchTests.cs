/*
 * Drives whole matches through scenes, lobby and network: the ram enters a lobby, adds bots,
 * readies and plays. The tests then check slots, terrain placement, steering, dashing, falls, a
 * bot-played deathmatch and a bot moving between levels. Simulated time passes through
 * Engine.RunSeconds or Engine.RunUntil, and every RunUntil result is asserted, so a timeout fails
 * the test. The last two tests need no scene: one ticks nodes built with BT, the other drains and
 * refills a bare DashCommandReceiver.
 */
using System.Linq;
using BTAI;
using CommandPattern;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using State = GameplayController.GameState;

public class MatchTests : World
{
    [Fact]
    public void PlayFindsAMatchWhoseLobbyStartsIt()
    {
        SceneManager.LoadScene("Launcher");
        // RunUntil returns false if the menu scene is not active within 20 simulated seconds.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "SmallMainMenu_quavitia", 20));
        Assert.True(Find(Dialogs + "Transitional").activeSelf);
        Click("MainCanvas/PlayButton");
        // Clicking Play shows no game-mode panel. The transitional cover, still up from the
        // launcher, hides about two seconds later.
        Assert.False(Find("Managers/DialogCanvas/GameModePanel").activeSelf);
        Engine.RunSeconds(2);
        Assert.False(Find(Dialogs + "Transitional").activeSelf);

        EnterLobby("Deathmatch");
        // Screen dumps nest children with indentation and newlines, so this matches the badge and
        // the name of the same slot. The local ram starts unready; an added bot (Slot1 below) is
        // ready at once.
        Assert.Contains("Badge [sprite UnreadyBadge]\n    Name \"Rambo\"", Screen(Lobby + "Slot0"));
        var model = PlayerManager.LocalPlayerInstance.GetComponent<PlayerModelController>();
        int before = model.currentMeshIndex;
        Click(Lobby + "NextModelButton");
        Engine.RunSeconds(0.5f);
        Assert.NotEqual(before, model.currentMeshIndex);
        Click(Lobby + "AddBotButton");
        Assert.Contains("Badge [sprite ReadyBadge]\n    Name \"BOT 1\"", Screen(Lobby + "Slot1"));
        // Before play the first terrain tile is more than 20 units from the origin. ReadyAndPlay
        // moves it to exactly Vector3.zero.
        Transform tile = Find("TerrainManager/Tile0").transform;
        Assert.True(tile.position.magnitude > 20);

        ReadyAndPlay();
        Assert.Equal(Vector3.zero, tile.position);
        Assert.False(Find(Lobby).activeSelf);
        Engine.RunSeconds(1);
        string hud = Screen(Canvas);
        Assert.Contains("Joystick", hud);
        // One second into the round, the timer text starts with "0:5".
        Assert.Contains("TimerText \"0:5", hud);
        NoExceptions();
    }

    [Fact]
    public void LobbySlotRetakenAtOnceStaysShownAndASpawnPointListsEachRamOnce()
    {
        StartToMainMenu();
        EnterLobby("Deathmatch");
        Click(Lobby + "AddBotButton");
        // The bot is destroyed and a new one is added 0.3 s later. Slot1 must still be shown
        // afterwards, although the first bot's removal overlaps the second bot's arrival.
        PhotonNetwork.Destroy(Game.gameModel.playersList.First(p => p.isBot).gameObject);
        Engine.RunSeconds(0.3f);
        Click(Lobby + "AddBotButton");
        Engine.RunSeconds(1);
        Assert.True(Find(Lobby + "Slot1").activeSelf);

        // A new master client seeds its spawn points from the rams' positions.
        GameObject ram = PlayerManager.LocalPlayerInstance;
        SpawnPoint point = Object.FindObjectsOfType<SpawnPoint>().First(p => p.playersInside.Contains(ram));
        // Calling the handler directly makes this point reseed itself while the ram already stands
        // inside it. Assert.Single with a value requires exactly one entry equal to the ram.
        point.OnMasterClientSwitched(PhotonNetwork.player);
        Assert.Single(point.playersInside, ram);
        NoExceptions();
    }

    [Fact]
    public void FirstGameShowsTheTutorialUntilHidden()
    {
        StartToMainMenu();
        EnterLobby("RamRoyale");
        Engine.RunSeconds(1);
        // The tutorial overlay is checked to two decimal places at 0.4 alpha. A click on it hides
        // it within 1.5 s.
        Assert.Equal(0.4f, Get<Image>(Canvas + "Tutorial").color.a, 2);
        Click(Canvas + "Tutorial");
        Engine.RunSeconds(1.5f);
        Assert.False(Find(Canvas + "Tutorial").activeSelf);
    }

    [Fact]
    public void RamSteersDashesAndFallsAsTilesDrop()
    {
        StartToMainMenu();
        EnterLobby("RamRoyale");
        ReadyAndPlay();
        PlayerManager ram = PlayerManager.LocalPlayerManagerInstance;
        Vector3 heading = ram.transform.forward;
        Run("key LeftArrow 0.3");
        // Holding the left arrow for 0.3 s must turn the forward vector more than 20 degrees
        // negative about the up axis.
        Assert.True(Vector3.SignedAngle(heading, ram.transform.forward, Vector3.up) < -20);
        Vector3 from = ram.transform.position;
        Run("key Space 0.3");
        Assert.Equal(PlayerManager.PlayerState.isDashing, ram.playerState);
        Engine.RunSeconds(0.3f);
        // A 0.3 s Space press starts a dash. After a further 0.3 s the ram has moved between 4 and
        // 10 units and spent some stamina.
        Assert.InRange(Vector3.Distance(from, ram.transform.position), 4, 10);
        Assert.True(ram.dashCommandReceiver.currentStamina < 100);
        // A 150-pixel rightward joystick drag must give a movement vector within 15 degrees of the
        // camera's right.
        Run("drag " + Canvas + "Controls/Joystick 150 0");
        Engine.RunSeconds(0.5f);
        Assert.True(Vector3.Angle(ram.movementVector, Camera.main.transform.right) < 15);

        // The ram dies by itself within ten seconds. The extra Kill call must still leave the
        // death count at one in total.
        Assert.True(Engine.RunUntil(() => ram.playerState == PlayerManager.PlayerState.isDead, 10));
        ram.Kill();
        Assert.Equal(1, ram.deaths);
        // Dropped tiles leave eight objects tagged TerrainTile.
        Assert.True(Engine.RunUntil(() => GameObject.FindGameObjectsWithTag("TerrainTile").Length == 8, 10));
        NoExceptions();
    }

    [Fact]
    public void DashFromBehindItsStartStillReachesItsEnd()
    {
        StartToMainMenu();
        EnterLobby("RamRoyale");
        ReadyAndPlay();
        PlayerManager ram = PlayerManager.LocalPlayerManagerInstance;
        ram.transform.position = new Vector3(-8, 0.5f, -4);
        // The dash starts at x = -8 heading along +x.
        ram.transform.rotation = Quaternion.LookRotation(Vector3.right);
        Run("key Space 0.3");
        Assert.Equal(PlayerManager.PlayerState.isDashing, ram.playerState);
        // Knocked back behind where the dash began, as a remote copy can lag behind it.
        ram.transform.position = new Vector3(-11, 0.5f, -4);
        Assert.True(Engine.RunUntil(() => ram.playerState == PlayerManager.PlayerState.isIdle, 3));
        // The ram is put back to x = -11, three units behind the start. The dash must still end
        // past the starting x.
        Assert.True(ram.transform.position.x > -8);
    }

    [Fact]
    public void BotsPlayTheDeathmatchToItsEnd()
    {
        StartToMainMenu();
        EnterLobby("Deathmatch");
        Click(Lobby + "AddBotButton");
        Click(Lobby + "AddBotButton");
        // Each bot slot renders into its own texture.
        Assert.NotEqual(Get<RawImage>(Lobby + "Slot1/Border/Render").texture, Get<RawImage>(Lobby + "Slot2/Border/Render").texture);
        ReadyAndPlay();
        var bots = Game.gameModel.playersList.Where(p => p.isBot).ToList();
        bool dashed = false;
        // The lambda runs every simulated frame, so dashed records whether any bot was dashing at
        // any point before the game ended. The limit is 70 seconds.
        Assert.True(Engine.RunUntil(() => { dashed |= bots.Any(b => b.dashCommandReceiver.isDashing); return Game.gameState == State.GameEnded; }, 70));
        Assert.True(dashed);
        Assert.True(bots.Sum(b => b.kills) > 0);
        Engine.RunSeconds(4);
        // The end screen lists the local player, named "Rambo" in the lobby, in first place.
        Assert.Contains("Place1\n      Name \"Rambo\"", Screen(Canvas + "EndRoundUI"));
        NoExceptions();
    }

    [Fact]
    public void BotDashesOverGroundButNotOffTheEdgeAndChangesLevel()
    {
        StartToMainMenu();
        // The second argument picks the desert map; the scene name is asserted next.
        EnterLobby("Deathmatch", 1);
        Assert.Equal("DesertMap", SceneManager.GetActiveScene().name);
        Click(Lobby + "AddBotButton");
        ReadyAndPlay();
        PlayerManager bot = Game.gameModel.playersList.First(p => p.isBot);
        Assert.True(Engine.RunUntil(() => bot.dashCommandReceiver.isDashing, 0.5f));

        // The running dash is stopped and stamina refilled. The bot is then set at x = 10 facing
        // +x; over three frames there, it must not start a dash.
        bot.dashCommandReceiver.FinishDash(false);
        bot.dashCommandReceiver.currentStamina = bot.dashCommandReceiver.maxStamina;
        bot.transform.position = new Vector3(10, 0.5f, 6);
        bot.transform.rotation = Quaternion.LookRotation(Vector3.right);
        Engine.RunFrames(3);
        Assert.False(bot.dashCommandReceiver.isDashing);

        // The player runs on the lower level: the bot jumps down to it, then climbs the elevator floor to follow it back up.
        PlayerManager me = PlayerManager.LocalPlayerManagerInstance;
        me.transform.position = new Vector3(22, -4, -11);
        me.transform.rotation = Quaternion.LookRotation(me.movementVector = Vector3.forward);
        bot.transform.position = new Vector3(6, 0.5f, -4);
        // The bot must drop below y = -3.5 within 4 s, and climb back above 0.4 within 5 s once
        // the player returns to y = 0.5. It must not die doing either.
        Assert.True(Engine.RunUntil(() => bot.transform.position.y < -3.5f, 4));
        me.transform.position = new Vector3(-4, 0.5f, -4);
        Assert.True(Engine.RunUntil(() => bot.transform.position.y > 0.4f, 5));
        Assert.Equal(0, bot.deaths);
        NoExceptions();
    }

    [Fact]
    public void BehaviourTreeNodesGiveTheirOutcomes()
    {
        bool yes = true, no = false;
        int calls = 0;
        // Sequence: the true condition passes, the false one fails, so the call after it never
        // runs and calls stays 0.
        Assert.Equal(BTState.Failure, BT.Sequence().OpenBranch(BT.Condition(() => yes), BT.Condition(() => no), BT.Call(() => calls++)).Tick());
        // Selector: the false condition fails, then the call runs (calls = 1) and succeeds.
        Assert.Equal(BTState.Success, BT.Selector().OpenBranch(BT.Condition(() => no), BT.Call(() => calls++)).Tick());
        // Invert turns the true condition into a failure, so both children fail and so does the
        // selector.
        Assert.Equal(BTState.Failure, BT.Selector().OpenBranch(BT.Condition(() => no), BT.Invert().Do(BT.Condition(() => yes))).Tick());
        // While runs its child on each tick while the condition holds: two ticks bring calls to 3.
        // Once the condition is false, the tick fails without calling, so the total stays 3.
        BTNode loop = BT.While(() => yes).OpenBranch(BT.Call(() => calls++));
        Assert.Equal(BTState.Continue, loop.Tick());
        Assert.Equal(BTState.Continue, loop.Tick());
        yes = false;
        Assert.Equal(BTState.Failure, loop.Tick());
        Assert.Equal(3, calls);
    }

    [Fact]
    public void DashDrainsStaminaUntilItEndsAndRestRefillsIt()
    {
        var stamina = new GameObject("Ram").AddComponent<DashCommandReceiver>();
        stamina.StartDash();
        Engine.RunSeconds(1);
        // After one second of dashing, stamina is between 55 and 65. The dash ends on its own by
        // the three-second mark with 4 to 8 left.
        Assert.InRange(stamina.currentStamina, 55, 65);
        Engine.RunSeconds(2);
        Assert.False(stamina.isDashing);
        Assert.InRange(stamina.currentStamina, 4, 8);
        Engine.RunSeconds(1);
        // Between 3 s and 4 s stamina climbs by about 12, which is the refill rate these ranges
        // allow.
        Assert.InRange(stamina.currentStamina, 16, 20);
    }
}
