/*
 * Plays whole matches on the Engine's simulated clock to check pickups, power-ups and map props.
 * Each test reaches a lobby through LobbyOn and readies up. It then places a ram by writing its
 * transform, heading and velocity with RunAt, and advances time with Engine.RunSeconds, RunUntil
 * or held-key Run commands. It asserts on scene objects, on Screen's text for a canvas path and on
 * player state. DropAhead puts pickups in the ram's way, and TurnLeft measures turning in degrees.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using State = GameplayController.GameState;

/// <summary>Collectibles and power-ups (J18), the maps' hazards and props (J19).</summary>
public class CollectibleTests : World
{
    /// <summary>
    /// Canvas here is a string constant from the base class, since a const can only be built from
    /// constants; it is not the UnityEngine type.
    /// </summary>
    const string Hud = Canvas + "HUD/";

    /// <summary>
    /// Read afresh on every use, so after a second Play it names the new round's local ram.
    /// </summary>
    static PlayerManager Ram => PlayerManager.LocalPlayerManagerInstance;

    /// <summary>Signs in and enters a lobby on the map (any map when null): the room's map is drawn at random, so the draw
    /// is seeded until it gives that map.</summary>
    static void LobbyOn(string map, string mode = "Deathmatch")
    {
        // seed == 0 forces one pass. With map null the other test is false, so seed 0 alone is
        // used. A named map makes the loop try seeds 0, 1, 2 and on until the active scene has
        // that name.
        for (int seed = 0; seed == 0 || map != null && SceneManager.GetActiveScene().name != map; seed++)
        {
            Engine.Reset();
            StartToMainMenu();
            EnterLobby(mode, seed);
        }
    }

    static void Play(string map = null, string mode = "Deathmatch")
    {
        LobbyOn(map, mode);
        ReadyAndPlay();
    }

    /// <summary>Puts a ram a few units before the point, running at it.</summary>
    static void RunAt(PlayerManager ram, Vector3 point, Vector3 direction, float distance = 2)
    {
        // The height is always 0.5; Runway's point (-8, 0, -4), with direction right and distance
        // 2, gives a start of (-10, 0.5, -4).
        ram.transform.position = new Vector3(point.x, 0.5f, point.z) - direction * distance;
        ram.transform.rotation = Quaternion.LookRotation(direction);
        // movementVector keeps the ram heading at the point, and zeroing the velocity makes the
        // run start from rest.
        ram.movementVector = direction;
        ram.m_Rigidbody.velocity = Vector3.zero;
    }

    /// <summary>Sets the ram running east along z = -4, clear of the props, with 20 units to go.</summary>
    static void Runway() => RunAt(Ram, new Vector3(-8, 0, -4), Vector3.right);

    /// <summary>A collectible as a spawn point places it: on the ram's way, 1.5 units ahead.</summary>
    static void DropAhead(string kind)
        => PhotonNetwork.InstantiateSceneObject(kind, Ram.transform.position + Ram.transform.forward * 1.5f, Quaternion.identity, 0, null);

    static float TurnLeft(float seconds)
    {
        Vector3 heading = Ram.transform.forward;
        Run("key LeftArrow " + seconds);
        // The angle runs from the new heading back to the old one about up, so a left turn is
        // positive and a right turn negative, as the control-swap test expects.
        return Vector3.SignedAngle(Ram.transform.forward, heading, Vector3.up);
    }

    [Fact]
    public void CoinIsBankedAsGoldAndPickupsClearAtTheRoundsEnd()
    {
        LobbyOn(null);
        // Every point is limited to coins before the round starts, which is why Collectibles[0] is
        // taken to be a coin.
        foreach (var point in Object.FindObjectsOfType<CollectibleSpawnPoint>()) point.AvailableCollectibles = new List<string> { "Coin" };
        ReadyAndPlay();
        Assert.True(Engine.RunUntil(() => Collectible.Collectibles.Count > 0, 21));
        Collectible coin = Collectible.Collectibles[0];
        Assert.True(Engine.RunUntil(() => Ram.playerState == PlayerManager.PlayerState.isIdle, 3));
        int gold = PF_PlayerData.virtualCurrency["GO"];
        RunAt(Ram, coin.transform.position, Vector3.right);
        Engine.RunSeconds(1.5f);
        Assert.Contains("Money \"1\"", Screen(Canvas + "MoneyPanel"));
        // Unity's overloaded == makes a destroyed object equal null, so this checks that the coin
        // was removed.
        Assert.True(coin == null);
        Assert.True(Engine.RunUntil(() => PF_PlayerData.virtualCurrency["GO"] > gold, 31));

        Assert.True(Engine.RunUntil(() => GameplayController.Instance.gameState == State.GameEnded, 40));
        Engine.RunSeconds(3);
        // Three seconds after the game ends no Coin is left, and a further round in the same lobby
        // still spawns collectibles.
        Assert.Empty(Object.FindObjectsOfType<Coin>());
        Assert.True(Engine.RunUntil(() => Find(Lobby + "ReadyButton")?.activeInHierarchy == true, 40));
        ReadyAndPlay();
        Assert.True(Engine.RunUntil(() => Collectible.Collectibles.Count > 0, 21));
        NoExceptions();
    }

    [Fact]
    public void CoinAfterLeavingAndPlayingAgainCountsOnTheNewMoneyPanelOnly()
    {
        Play();
        // The first game's panel is kept to show that it stays at 0 while the panel of the game
        // started afresh through the menu counts the coin.
        MoneyPanel first = GameplayCanvasController.Instance.moneyPanel;
        LeaveToMainMenu();
        Engine.RunSeconds(1);
        Click("MainCanvas/PlayButton");
        Click(Dialogs + "GameModePanel/DeathmatchButton");
        Assert.True(Engine.RunUntil(() => Find(Lobby + "Slot0")?.activeSelf == true, 10));
        ReadyAndPlay();
        Runway();
        DropAhead("Coin");
        Engine.RunSeconds(1);
        Assert.Contains("Money \"1\"", Screen(Canvas + "MoneyPanel"));
        Assert.Equal(0, first.moneyValue);
        NoExceptions();
    }

    [Fact]
    public void SpawnPointSpawnsOnAfterAMasterSwitchAndAfterARamGoneFromInsideIt()
    {
        LobbyOn(null);
        Click(Lobby + "AddBotButton");
        Click(Lobby + "AddBotButton");
        ReadyAndPlay();
        // Sorting by x fixes the indices, so points[0] and points[1] name the same points
        // throughout.
        var points = Object.FindObjectsOfType<CollectibleSpawnPoint>().OrderBy(p => p.transform.position.x).ToList();
        Assert.True(Engine.RunUntil(() => points.All(p => p.GetComponent<Rigidbody>() == null), 3));
        // A new master client restarts spawning on the points that have landed.
        points[0].OnMasterClientSwitched(PhotonNetwork.player);

        PlayerManager bot = GameplayController.Instance.gameModel.playersList.First(p => p.isBot);
        // The bot stands in points[1] for three frames and is then destroyed; the point must still
        // spawn there, becoming occupied, within the wait.
        bot.transform.position = new Vector3(points[1].transform.position.x, 0.5f, points[1].transform.position.z);
        Engine.RunFrames(3);
        PhotonNetwork.Destroy(bot.gameObject);
        Assert.True(Engine.RunUntil(() => points[1].IsOccupied, 35));
        NoExceptions();
    }

    [Fact]
    public void PowerUpTakesEffectWithItsTimerReplacesTheLastAndEnds()
    {
        Play();
        Runway();
        DropAhead("InvulnerableCollectible");
        Engine.RunSeconds(1);
        Assert.Contains("Name \"Invulnerable\"", Screen(Hud));
        Assert.Equal(1.35f, Ram.transform.localScale.x, 2);

        DropAhead("QuickTurningCollectible");
        Engine.RunSeconds(1);
        Assert.Contains("Name \"QuickTurning\"", Screen(Hud));
        Assert.Equal(1f, Ram.transform.localScale.x, 2);
        // Quick turning gives 90 to 110 degrees for half a second of left key. Once 7 more seconds
        // of holding the key outlast the power-up, the same half second gives only 50 to 70.
        Assert.InRange(TurnLeft(0.5f), 90, 110);
        Run("key LeftArrow 7");
        Assert.False(Find(Hud + "PowerUpTimer").activeSelf);
        Assert.Null(Ram.powerUpManager.ActivePowerUp);
        Assert.InRange(TurnLeft(0.5f), 50, 70);
    }

    [Fact]
    public void TrapPinsTheRamUnderTheKeyItsCollectibleActivates()
    {
        Play();
        Runway();
        DropAhead("TrapCollectible");
        Engine.RunSeconds(0.5f);
        Assert.Contains("Name \"Trapped\"", Screen(Hud));
        // After a dash press and 1.5 seconds the ram is within 0.1 of this point, and a second
        // later it has moved more than 1, so the trap has let go.
        Vector3 at = Ram.transform.position;
        Run("key Space 0.5");
        Engine.RunSeconds(1.5f);
        Assert.True(Vector3.Distance(at, Ram.transform.position) < 0.1f);
        Engine.RunSeconds(1);
        Assert.True(Vector3.Distance(at, Ram.transform.position) > 1);
    }

    [Fact]
    public void DebuffsBlindTheScreenAndSwapTheKeys()
    {
        Play();
        Runway();
        DropAhead("BlindCollectible");
        Engine.RunSeconds(1);
        Assert.Contains("BlindMask", Screen(Hud));
        Assert.Equal(6f, Camera.main.orthographicSize);

        DropAhead("ControlSwapCollectible");
        Engine.RunSeconds(1);
        Assert.DoesNotContain("BlindMask", Screen(Hud));
        // With the keys swapped the left key turns right, giving a value below -20. Four seconds
        // later the swap has ended, and from the runway again the left key turns left.
        Assert.True(TurnLeft(0.3f) < -20);
        Engine.RunSeconds(4);
        Runway();
        Assert.True(TurnLeft(0.3f) > 20);
    }

    [Fact]
    public void FoodRefillsStaminaAndAnUncollectedPickupExpires()
    {
        Play();
        Runway();
        Ram.dashCommandReceiver.currentStamina = 20;
        DropAhead("Food");
        Engine.RunSeconds(0.5f);
        Assert.InRange(Ram.dashCommandReceiver.currentStamina, 70, 77);
        Engine.RunSeconds(1);
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<Collectible>() != null, 21));
        Collectible spawned = Object.FindObjectOfType<Collectible>();
        // With every spawn point destroyed, the tracked pickup must outlast 14 seconds and be gone
        // within 10 more, which gives a lifetime between 14 and 24 seconds.
        foreach (var point in Object.FindObjectsOfType<CollectibleSpawnPoint>()) Object.Destroy(point.gameObject);
        Engine.RunSeconds(14);
        Assert.True(spawned != null);
        Assert.True(Engine.RunUntil(() => spawned == null, 10));
        NoExceptions();
    }

    [Fact]
    public void DashIntoTheLeverSendsTheCartThatBlastsTheRamItMeets()
    {
        Play("WinterMap");
        // Starting from (0, 0.5, -3.5) and heading north, the dash hits the lever. 1.3 seconds
        // later the door has risen above 5, the lamp is lit and leverHits, read by reflection, is
        // 1.
        RunAt(Ram, Vector3.zero, Vector3.forward, 3.5f);
        Run("key Space 0.2");
        Engine.RunSeconds(1.3f);
        Assert.True(Find("TerrainManager/Tile7/Tunnel/Door").transform.position.y > 5);
        Assert.Equal("LampOn", Find("TerrainManager/Tile6/Lamp/Bulb").GetComponent<MeshRenderer>().sharedMaterial.name);
        var hits = typeof(PlayerAchievementListener).GetField("leverHits", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.Equal(1, ((AchievementProperty<int>)hits.GetValue(PlayerAchievementListener.Instance)).value);

        // From (2, 0.5, -6) the ram meets the cart; a speed above 5 marks the blast that hides the
        // cart's body and scatters pieces.
        RunAt(Ram, new Vector3(2, 0, 0), Vector3.forward, 6);
        Assert.True(Engine.RunUntil(() => Ram.m_Rigidbody.velocity.magnitude > 5, 3));
        Engine.RunSeconds(0.5f);
        Assert.False(Find("Cart(Clone)/Body").activeSelf);
        Assert.True(Object.FindObjectsOfType<DestroyWithScaleChange>().Length >= 8);
        Engine.RunSeconds(1);
        // The wheels' bursts outgrow the pool of 8, and the pieces it adds are as small as the others.
        Assert.True(Object.FindObjectsOfType<DestroyWithScaleChange>().Length > 8);
        Assert.All(Object.FindObjectsOfType<DestroyWithScaleChange>(), piece => Assert.Equal(0.5f, piece.GetComponent<Rigidbody>().mass));
        Engine.RunSeconds(4);
        // Four seconds on, the cart is gone and Santa is back in place. Five more seconds and the
        // lamp is off; a second lever hit then brings leverHits to 2.
        Assert.Null(Find("Cart(Clone)"));
        Assert.Equal(Find("TerrainManager/Tile6/SantaPlace").transform.position, Find("Santa").transform.position);
        Engine.RunSeconds(5);
        Assert.Equal("LampOff", Find("TerrainManager/Tile6/Lamp/Bulb").GetComponent<MeshRenderer>().sharedMaterial.name);

        Assert.True(Engine.RunUntil(() => Ram.playerState == PlayerManager.PlayerState.isIdle, 5));
        RunAt(Ram, Vector3.zero, Vector3.forward, 3.5f);
        Run("key Space 0.2");
        Engine.RunSeconds(1.3f);
        Assert.Equal(2, ((AchievementProperty<int>)hits.GetValue(PlayerAchievementListener.Instance)).value);
        Run("key Escape");
        Click(Dialogs + "ConfirmPrompt/YesButton");
        Engine.RunSeconds(10);
        Assert.Equal("SmallMainMenu_quavitia", SceneManager.GetActiveScene().name);
        NoExceptions();
    }

    [Fact]
    public void BirdPooAndMudMakeTheRamSlide()
    {
        Play("DesertMap");
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<BirdPoo>() != null, 22));
        BirdPoo poo = Object.FindObjectOfType<BirdPoo>();
        Assert.True(Engine.RunUntil(() => poo.transform.position.y < 0.5f, 3));
        RunAt(Ram, poo.transform.position, Vector3.right);
        Assert.True(Engine.RunUntil(() => Ram.isSliding, 1));
        Assert.True(poo == null);
        // Sliding keeps the course: half a second of left key leaves z the same to one decimal
        // place, the ram having run along x.
        float z = Ram.transform.position.z;
        TurnLeft(0.5f);
        Assert.Equal(z, Ram.transform.position.z, 1);

        Play("BlockMap1");
        // Mud makes the ram slide half a second into its run and stop sliding a second later.
        RunAt(Ram, Find("TerrainManager/Tile1/Mud").transform.position, Vector3.right);
        Engine.RunSeconds(0.5f);
        Assert.True(Ram.isSliding);
        Engine.RunSeconds(1);
        Assert.False(Ram.isSliding);
        NoExceptions();
    }

    [Fact]
    public void DashesShakeTreesAndBreakCratesAndABushHidesABot()
    {
        LobbyOn(null);
        Click(Lobby + "AddBotButton");
        ReadyAndPlay();
        Transform leaf = Find("TerrainManager/Tile3/Tree/Leaves0").transform;
        Vector3 still = leaf.localPosition;
        RunAt(Ram, leaf.position, Vector3.forward, 3.5f);
        Run("key Space 0.2");
        Engine.RunSeconds(1.5f);
        Assert.NotEqual(still, leaf.localPosition);

        RunAt(Ram, Find("TerrainManager/Tile3/Crate").transform.position, Vector3.left, 3.5f);
        Run("key Space 0.2");
        Engine.RunSeconds(0.5f);
        Assert.Null(Find("TerrainManager/Tile3/Crate"));
        Assert.Equal(8, Object.FindObjectsOfType<DestroyWithScaleChange>().Length);

        PlayerManager bot = GameplayController.Instance.gameModel.playersList.First(p => p.isBot);
        Transform bush = Find("TerrainManager/Tile1/Bush").transform;
        leaf = bush.Find("Leaves0");
        still = leaf.localPosition;
        // Distance 0 puts the bot at the bush's centre, facing its own way. 0.2 seconds later BOT
        // 1 no longer shows among the player canvases and the bush's leaves have moved.
        RunAt(bot, bush.position, bot.transform.forward, 0);
        Engine.RunSeconds(0.2f);
        Assert.DoesNotContain("BOT 1", Screen(Canvas + "PlayerCanvases"));
        Assert.NotEqual(still, leaf.localPosition);
    }

    [Fact]
    public void RockCannonFiresRocksThatBlastTheRamWhereOneLands()
    {
        Play("BlockMap1");
        // Vector3.back with distance 2 starts the ram 2 units north of the cannon, running south.
        RunAt(Ram, Find("TerrainManager/Tile0/RockCannon").transform.position, Vector3.back);
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<RockController>() != null, 1));
        RockController rock = null;
        // Above its height a rock glides over its target as a kinematic body, once, then drops straight down.
        Assert.True(Engine.RunUntil(() => (rock = Object.FindObjectsOfType<RockController>().FirstOrDefault(r => r.transform.position.y > r.heightThreshold)) != null, 3));
        Engine.RunSeconds(1);
        Assert.True(rock.GetComponent<Rigidbody>().isKinematic);
        Assert.True(Engine.RunUntil(() => rock.GetComponent<Rigidbody>().velocity.y < -1, 5));
        Vector3 over = rock.transform.position;
        Engine.RunSeconds(0.1f);
        Assert.Equal(new Vector2(over.x, over.z), new Vector2(rock.transform.position.x, rock.transform.position.z));
        Assert.True(Engine.RunUntil(() => (rock = Object.FindObjectsOfType<RockController>()
            .FirstOrDefault(r => r.transform.position.y < 2 && r.GetComponent<Rigidbody>().velocity.y < 0)) != null, 10));
        RunAt(Ram, rock.transform.position, Vector3.right, 1);
        Assert.True(Engine.RunUntil(() => rock == null, 1));
        Assert.True(Ram.m_Rigidbody.velocity.magnitude > 3);
        Assert.NotNull(Find("RockExplosion(Clone)"));
    }

    [Fact]
    public void TrunkAndLeafBurstWhenTheirTileFallsAway()
    {
        Play(null, "RamRoyale");
        // Tile8 breaks away, as its tag shows. 1.2 seconds later its leaf has burst but the trunk
        // still stands, and 1.5 seconds after that the trunk is gone too.
        Assert.True(Engine.RunUntil(() => Find("TerrainManager/Tile8").tag == "DetachedTerrainTile", 10));
        Engine.RunSeconds(1.2f);
        Assert.Null(Find("TerrainManager/Tile8/Leaf"));
        Assert.NotNull(Find("TerrainManager/Tile8/Trunk"));
        Engine.RunSeconds(1.5f);
        Assert.Null(Find("TerrainManager/Tile8/Trunk"));
        NoExceptions();
    }
}
