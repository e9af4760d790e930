/*
 * Runs one client's side of a Photon multiplayer match and reports its results to PlayFab. Start
 * joins a named or random room, and joining asks for a random map; when a map scene loads,
 * SetupLobbyState spawns the local player and prepares the terrain. Update moves the lobby to
 * TerrainMovingClose when the room is full or all players are ready. Each client's terrain
 * callback then sends FinishedMapSetup to the master, which broadcasts RunGame once the count
 * matches connectedPlayers. A match ends when the deathmatch timer expires or when one player is
 * left alive, and MatchEnded then starts a chain of PlayFab calls that HandleCallbackSuccess
 * follows step by step. gameState changes only through SetGameState, while connectedPlayers and
 * gameModel are shared by the room, player and scoring code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using System.Linq;

using ExitGames.Client.Photon;

using PlayFab;

using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Singleton that lives under a parent object kept across scene loads in Start; that parent is
/// destroyed when the Launcher scene loads or the room is left.
/// </summary>
public class GameplayController : PunBehaviourSingleton<GameplayController> {
	public GameObject playerPrefab;
	public GameObject botPrefab;
	public GameModel gameModel;
	public string[] maps;

	/// <summary>
	/// Seconds the end-round UI is shown before it calls LoadRandomMap.
	/// </summary>
	public float timeOnEndRound = 10f;
	/// <summary>
	/// Used both as the room's MaxPlayers in CreateRoom and as the spawn-point count below which
	/// GetRandomSpawnPoint clears occupancy flags.
	/// </summary>
	public byte maxPlayersPerRoom = 4;

	public float gameStartedTimeStamp;
	public float matchTimeInSeconds = 60f;
	/// <summary>
	/// Reset to matchTimeInSeconds in RunGame and counted down in Update only while a deathmatch is
	/// running.
	/// </summary>
	public float matchTimeRemaining { get; private set; }

	public GameState gameState { get; private set; }
	/// <summary>
	/// Chooses both the end rule and the ranking: a deathmatch ends on the timer and ranks by kills
	/// minus deaths, otherwise the match ends at one player alive and ranks by DeathTime.
	/// Overwritten from the room's "dm" property on join and by PropagateDeathmatchToggle.
	/// </summary>
	public bool isDeathmatch { get; set; }

	/// <summary>
	/// Static but recreated in Awake; handed to the lobby UI and invoked whenever RemovePlayer
	/// drops a known player.
	/// </summary>
	public static UnityEvent playerListUpdatedEvent;

	private OrthoCamCenterController cameraController;
	public TerrainManager terrainManager;

	private UnityEvent allReadyEvent;
	public UnityEvent gameStartEvent;
	public UnityEvent gameEndedEvent;
	public UnityEvent localPlayerInstantiationEvent;
	public UnityEvent leaveRoomEvent;
	public UnityEvent collisionRestartEvent;

	/// <summary>
	/// Only the master client fills, stops and clears this list, in restartCollisionCoroutines.
	/// </summary>
	private List<Coroutine> collisionCoroutines = new List<Coroutine>();
	/// <summary>
	/// Starts at -1 and is raised once per lobby setup, so the first map makes it 0.
	/// </summary>
	private int timesLoadedMap = -1;

	/// <summary>
	/// Counted up by FinishedMapSetup and reset to zero in SetupLobbyState; only the master
	/// compares it against connectedPlayers.
	/// </summary>
	private int playersFinishedTerrainSetup;

	public float matchEndedDelay = 0.75f;
	public float goldSynchronizationDelay = 30f;
	/// <summary>
	/// Set by LeaveRoom and OnEveryoneLeft; stops RemovePlayer from ending the match while this
	/// client is departing.
	/// </summary>
	private bool isLeaving;
	/// <summary>
	/// Starts at 1 for this client, follows Photon join and leave callbacks, and is overwritten on
	/// non-masters by the master's count each time someone joins.
	/// </summary>
	public int connectedPlayers = 1;

	public delegate void StatsUpdated(int kills, int deaths);
	/// <summary>
	/// Raised with the local kills and deaths when match statistics are gathered at match end.
	/// </summary>
	public event StatsUpdated OnStatsUpdated;

	/// <summary>
	/// Set when event code 10 arrives and cleared in SetupLobbyState; gates the statistics and
	/// leaderboard branches of HandleCallbackSuccess so they only react after rank points exist.
	/// </summary>
	private bool areRankpointsCalculated;
	/// <summary>
	/// Built only on the random-join path of Start and reused as the custom properties of a room
	/// created in CreateRoom.
	/// </summary>
	private Hashtable deathmatchRoomProperties;

	/// <summary>
	/// A match normally moves InLobby, TerrainMovingClose, GameRunning, GameEnded, and back to
	/// InLobby when the next map scene loads; ShowingAd only stops OnApplicationPause from
	/// disconnecting.
	/// </summary>
	public enum GameState {
		None,
		ShowingAd,
		InLobby,
		TerrainMovingClose,
		GameRunning,
		GameEnded
	}

	/// <summary>
	/// Runs before Start's room join, so the game model, the deathmatch default used in the join
	/// filter and all events already exist by then.
	/// </summary>
	private void Awake() {
		base.Awake();
		// Lets the master client's level loads carry every other client in the room to the same
		// scene.
		PhotonNetwork.automaticallySyncScene = true;

		CreateGameModel();

		isDeathmatch = true;

		playerListUpdatedEvent = new UnityEvent();

		allReadyEvent = new UnityEvent();
		gameStartEvent = new UnityEvent();
		gameEndedEvent = new UnityEvent();
		localPlayerInstantiationEvent = new UnityEvent();

		collisionRestartEvent = new UnityEvent();
		leaveRoomEvent = new UnityEvent();
	}

	/// <summary>
	/// Subscriptions here are undone in OnDisable, so a disabled controller gets no scene, PlayFab
	/// or Photon event callbacks.
	/// </summary>
	private void OnEnable() {
		SceneManager.sceneLoaded += OnSceneLoaded;
		PF_Bridge.OnPlayfabCallbackSuccess += HandleCallbackSuccess;

		PhotonNetwork.OnEventCall += OnEvent;
	}

	private void Start() {
		DontDestroyOnLoad(transform.parent);

		// if joining a specific private room
		if (PF_GameData.roomToJoin != string.Empty) {
			PhotonNetwork.JoinRoom(PF_GameData.roomToJoin);
			PF_GameData.roomToJoin = string.Empty;
		} else {
			deathmatchRoomProperties = new Hashtable {
				{ "dm", isDeathmatch }
			};
			// Random join is filtered on the "dm" property, with 0 as the expected max players so
			// room size is not filtered; a failure reaches OnPhotonRandomJoinFailed, which creates
			// a room with the same properties.
			PhotonNetwork.JoinRandomRoom(deathmatchRoomProperties, 0);
		}

		// Runs for the whole life of this object, pushing collected gold every
		// goldSynchronizationDelay seconds.
		StartCoroutine(SynchronizeGold(goldSynchronizationDelay));

		// A player with zero kills and zero deaths is treated as new and sees the tutorial.
		if (PF_PlayerData.playerStatistics["Kills"] == 0 && PF_PlayerData.playerStatistics["Deaths"] == 0) {
			Singleton<GameplayCanvasController>.Instance.ShowTutorial();
		}
	}

	private void Update() {
		// Example: with 60 s and 60 frames per second, each frame takes about 0.0167 s off, so
		// after about 3600 frames the state becomes GameEnded and this branch stops running.
		if (isDeathmatch && (gameState == GameState.GameRunning)) {
			matchTimeRemaining -= Time.deltaTime;

			if (matchTimeRemaining <= 0) {
				SetGameState(GameState.GameEnded);
			}
		}

		// Escape only prompts while in a room, and the room is left only if the prompt is
		// accepted.
		if (Input.GetKey(KeyCode.Escape)) {
			if (PhotonNetwork.inRoom) {
				Singleton<DialogCanvasController>.Instance.RequestConfirmationPrompt("Leaving the game", "Are you sure you want to quit the current game?", (arg) => { LeaveGameConfirmationCallback(arg); }, true);
			}
		}

		// Both the full-room check and the all-ready check can fire in the same frame;
		// SetGameState ignores the repeated state. The Count > 0 guard stops an empty list from
		// passing CheckAllReady.
		if (gameState == GameState.InLobby) {
			if (gameModel.playersList.Count == gameModel.maxPlayerCount) {
				Singleton<GameplayCanvasController>.Instance.HideLobby();
				SetGameState(GameState.TerrainMovingClose);
			}

			if (gameModel.playersList.Count > 0) {
				CheckAllReady();
			}
		}
	}

	private void LeaveGameConfirmationCallback(bool accepted) {
		if (accepted) {
			LeaveRoom();
		}
	}

	/// <summary>
	/// Going to the background drops the Photon connection, except while an ad is showing.
	/// </summary>
	private void OnApplicationPause(bool pause) {
		if (pause && gameState != GameState.ShowingAd) {
			Debug.Log("OnApplicationPause: " + pause);
			PhotonNetwork.Disconnect();
		}
	}

	private void OnDisable() {
		SceneManager.sceneLoaded -= OnSceneLoaded;
		PF_Bridge.OnPlayfabCallbackSuccess -= HandleCallbackSuccess;

		PhotonNetwork.OnEventCall -= OnEvent;
	}

	public override void OnPhotonRandomJoinFailed(object[] codeAndMsg) {
		CreateRoom();
	}

	public override void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
		Debug.Log(PhotonNetwork.connectionState);
	}

	public override void OnConnectedToMaster() {
		CreateRoom();
	}

	/// <summary>
	/// A null room name lets the server assign one; listing "dm" for the lobby makes random joins
	/// able to filter on it.
	/// </summary>
	private void CreateRoom() {
		RoomOptions roomOptions = new RoomOptions() {
			MaxPlayers = maxPlayersPerRoom,
			CustomRoomPropertiesForLobby = new string[] { "dm" },
			CustomRoomProperties = deathmatchRoomProperties,
		};
		PhotonNetwork.CreateRoom(null, roomOptions, null);
	}

	/// <summary>
	/// Each client sends only the newcomer its local player's name, PlayFab ID and model. The
	/// master also sends its player count and bot data, since bots are instantiated by the master.
	/// </summary>
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		Debug.Log("New player connected");
		Debug.Log("isopen" + PhotonNetwork.room.IsOpen);

		connectedPlayers++;

		PlayerManager.LocalPlayerManagerInstance.photonView.RPC("PropagateName", newPlayer, PlayerManager.LocalPlayerManagerInstance.photonView.owner.NickName);
		PlayerManager.LocalPlayerManagerInstance.photonView.RPC("SetPlayFabId", newPlayer, PF_PlayerData.playFabID);
		PlayerManager.LocalPlayerManagerInstance.SendModelTo(newPlayer);

		if (PhotonNetwork.isMasterClient) {
			photonView.RPC("SynchronizeConnectedPlayersCount", PhotonTargets.Others, connectedPlayers);


			// SYNC BOTS TO NEW PLAYER
			List<PlayerManager> bots = GetBotPlayers();
			if (bots.Count > 0) {
				foreach (var bot in bots) {
					bot.SendModelTo(newPlayer);
					bot.photonView.RPC("PropagateName", newPlayer, bot.transform.name);
				}
			}
		}
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
		connectedPlayers--;
	}

	/// <summary>
	/// Replaces the local count with the master's, so the FinishedMapSetup comparison uses the
	/// master's number.
	/// </summary>
	[PunRPC]
	private void SynchronizeConnectedPlayersCount(int connectedPlayersCount) {
		connectedPlayers = connectedPlayersCount;
	}

	/// <summary>
	/// Launcher destroys this whole hierarchy, and Lobby or Transition park the local player at
	/// y=1000 out of view. Any other scene is treated as a map: its collectibles are cleared and
	/// InLobby runs SetupLobbyState.
	/// </summary>
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		if (scene.name == "Launcher") {
			Destroy(transform.parent.gameObject);
		}

		if (scene.name == "Lobby" || scene.name == "Transition") {
			if (PlayerManager.LocalPlayerInstance != null) {
				PlayerManager.LocalPlayerInstance.transform.position = new Vector3(0, 1000, 0);
			}
		} else {
			Collectible.Collectibles.Clear();
			SetGameState(GameState.InLobby);
		}
	}


	/// <summary>
	/// Passed to the end-round UI as its callback; every client hides its UI, but only the master
	/// requests the map, and the others follow through scene sync.
	/// </summary>
	public void LoadRandomMap() {
		Singleton<GameplayCanvasController>.Instance.HideExperienceBar();
		Singleton<GameplayCanvasController>.Instance.HideMoneyPanel();
		Singleton<GameplayCanvasController>.Instance.HideEndRoundUI();
		Singleton<GameplayCanvasController>.Instance.HideStats();

		if (!PhotonNetwork.isMasterClient) {
			Debug.Log("PhotonNetwork: Trying to load a level, but not a master client.");
			return;
		}

		PunBehaviourSingleton<SceneController>.Instance.RequestPhotonRandomMap();
	}

	/// <summary>
	/// Reached directly, by RPC and by Invoke from OnEveryoneLeft. Pending gold is pushed and
	/// isLeaving is set before leaving, so RemovePlayer calls made during the departure do not end
	/// the match.
	/// </summary>
	[PunRPC]
	public void LeaveRoom() {
		isLeaving = true;
		SynchronizeGold();
		PhotonNetwork.LeaveRoom(true);
	}

	public override void OnJoinedRoom() {
		// The room's "dm" property overrides the local default, so joiners adopt the creator's
		// mode.
		isDeathmatch = (bool)(PhotonNetwork.room.CustomProperties["dm"]);
		PunBehaviourSingleton<SceneController>.Instance.RequestPhotonRandomMap();
	}

	/// <summary>
	/// Listeners run before the scene change to the main menu, and this hierarchy is destroyed with
	/// it.
	/// </summary>
	public override void OnLeftRoom() {
		if (leaveRoomEvent != null) {
			leaveRoomEvent.Invoke();
		}

		PunBehaviourSingleton<SceneController>.Instance.RequestSceneChange(SceneController.GameScenes.SmallMainMenu_quavitia);
		Destroy(transform.parent.gameObject);
	}

	/// <summary>
	/// The local player is instantiated only once and kept across maps, parked at y=1000; every
	/// lobby setup respawns it parented to a spawn point and marks it not ready.
	/// </summary>
	private void SpawnLocalPlayer() {
		if (PlayerManager.LocalPlayerInstance == null) {
			GameObject newPlayer = PhotonNetwork.Instantiate(gameModel.playerPrefab.name, new Vector3(0, 1000, 0), Quaternion.identity, 0);

			if (localPlayerInstantiationEvent != null) {
				localPlayerInstantiationEvent.Invoke();
			}
		}

		PlayerManager.LocalPlayerManagerInstance.Respawn(true);
		PlayerManager.LocalPlayerManagerInstance.readyToPlay = false;

		PlayMapIntroSound();
	}

	/// <summary>
	/// Three known map scenes get their own intro clip, and any other scene plays "Gong".
	/// </summary>
	private void PlayMapIntroSound() {
		string clipName = string.Empty;

		switch (PunBehaviourSingleton<SceneController>.Instance.activeScene) {
			case SceneController.GameScenes.DesertMap:
				clipName = "DesertMapIntro";
				break;
			case SceneController.GameScenes.WinterMap:
				clipName = "WinterMapIntro";
				break;
			case SceneController.GameScenes.BlockMap1:
				clipName = "BlockMap1Intro";
				break;
			default:
				clipName = "Gong";
				break;
		}

		Singleton<AudioManager>.Instance.Play(clipName, 1f);
	}

	[PunRPC]
	private void AssignSpawnPointToPlayer(bool parentToSpawnPoint, int viewID) {
		if (PhotonNetwork.isMasterClient) {
			PhotonView targetPhotonView = PhotonView.Find(viewID);

			int spawnIndex = GetRandomSpawnPoint();

			if (parentToSpawnPoint) {
				gameModel.spawnPoints[spawnIndex].GetComponent<SpawnPoint>().playersInside.Add(targetPhotonView.gameObject);
			}

			targetPhotonView.photonView.RPC("MoveToSpawnPoint", PhotonTargets.All, parentToSpawnPoint, spawnIndex);
		}
	}

	/// <summary>
	/// Returns -1 when the map has no spawn points. With fewer points than room slots, all
	/// occupancy flags are cleared first so points can be shared.
	/// </summary>
	public int GetRandomSpawnPoint() {
		if (gameModel.spawnPoints.Count <= 0) {
			Debug.LogError("There are no SpawnPoints on map!!");

			// Instantiate a new spawnpoint at (0,3,0) in case none are setup
			GameObject errorSpawnPoint = new GameObject("Error spawnPoint");
			errorSpawnPoint.transform.position = new Vector3(0, 3, 0);
			return -1;
		}

		// In case there are not sufficient spawnPoints for all available slots on the map
		if (gameModel.spawnPoints.Count < maxPlayersPerRoom) {
			Debug.LogWarning("Warning! Less than " + maxPlayersPerRoom + " spawnPoints available on Map!");

			foreach (GameObject spawnPoint in gameModel.spawnPoints) {
				spawnPoint.GetComponent<SpawnPoint>().isOccupied = false;
			}
		}
		// Shuffle spawnPoints so that they are always spread in a different way
		var shuffledSpawnPoints = gameModel.spawnPoints.OrderBy(a => Random.value).ToList();

		// Assign the first found available spawnPoint from list
		for (int i = 0; i < shuffledSpawnPoints.Count; i++) {
			// The shuffled item is mapped back to its index in the unshuffled list. Example: with
			// points 0 to 3, points 1 and 3 occupied and a shuffle of [3,0,1,2], this returns 0;
			// if every point is occupied, the method returns 0 after the loop.
			if (!shuffledSpawnPoints[i].GetComponent<SpawnPoint>().isOccupied) {
				return gameModel.spawnPoints.FindIndex(x => x == shuffledSpawnPoints[i]);
			}
		}

		// If none found, default to the first one
		return 0;
	}

	/// <summary>
	/// An existing GameModel is reused; a new one is parented under this controller's parent, so it
	/// survives scene loads with it and is destroyed with it.
	/// </summary>
	private void CreateGameModel() {
		GameModel existingGameModel = FindObjectOfType<GameModel>();

		if (!existingGameModel) {
			gameModel = new GameObject("GameModel").AddComponent<GameModel>();
			gameModel.playerPrefab = playerPrefab;
			gameModel.botPrefab = botPrefab;
			gameModel.transform.parent = transform.parent;
		} else {
			gameModel = existingGameModel;
		}
	}

	/// <summary>
	/// Only the master adds bots, and only below maxPlayerCount. The bot is named from the count of
	/// bots already in gameModel's list plus one, marked ready at once because it has no lobby, and
	/// its name and model are sent to the other clients.
	/// </summary>
	public void AddBot(bool parentToSpawnPoint) {
		if (PhotonNetwork.isMasterClient && (gameModel.playersList.Count < gameModel.maxPlayerCount)) {
			GameObject bot = PhotonNetwork.Instantiate(gameModel.botPrefab.name, new Vector3(0, 1000, 0), Quaternion.identity, 0);

			bot.name = "BOT " + (GetBotPlayers().Count + 1);

			var botPlayerManager = bot.GetComponent<PlayerManager>();
			botPlayerManager.Respawn(parentToSpawnPoint);

			// A bot not parented to a spawn point gets position synchronization switched on for
			// all clients.
			if (!parentToSpawnPoint) {
				botPlayerManager.photonView.RPC("EnablePositionSynchronization", PhotonTargets.All);
			}

			botPlayerManager.readyToPlay = true;

			botPlayerManager.photonView.RPC("PropagateName", PhotonTargets.Others, botPlayerManager.transform.name);
			bot.GetComponent<ModelSwitcher>().SetRandomModel();
			botPlayerManager.SendModelTo(PhotonTargets.Others);
		}
	}

	/// <summary>
	/// Resets spawn-point parenting of the bots in this client's list directly, with no RPC, unlike
	/// the local player in RunGame.
	/// </summary>
	private void ResetBotParentSpawnPoints() {
		List<PlayerManager> bots = GetBotPlayers();

		if (bots.Count > 0) {
			foreach (var bot in bots) {
				bot.ResetParentSpawnPoint();
			}
		}
	}

	private List<PlayerManager> GetBotPlayers() {
		List<PlayerManager> bots = new List<PlayerManager>();
		foreach (PlayerManager player in gameModel.playersList) {
			if (player.isBot) {
				bots.Add(player);
			}
		}

		return bots;
	}

	private void SetCollisionHandlingCoroutines() {
	}

	/// <summary>
	/// Called after joins, removals, game start and master switches; non-masters return at once.
	/// Listeners of collisionRestartEvent run between stopping the old coroutines and rebuilding.
	/// </summary>
	private void restartCollisionCoroutines() {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		foreach (var coroutine in collisionCoroutines) {
			StopCoroutine(coroutine);
		}

		collisionRestartEvent.Invoke();
		collisionCoroutines.Clear();
		SetCollisionHandlingCoroutines();
	}

	/// <summary>
	/// Sent to all clients including this one, so every client ends with the same flag.
	/// </summary>
	public void DeathmatchStateChanged(bool change) {
		photonView.RPC("PropagateDeathmatchToggle", PhotonTargets.All, change);
	}
	
	[PunRPC]
	public void PropagateDeathmatchToggle(bool isDeathmatch) {
		this.isDeathmatch = isDeathmatch;
	}

	/// <summary>
	/// Returns at the first player not ready. Bots are ready from AddBot, and the local player is
	/// unready after SpawnLocalPlayer until it sends its readiness.
	/// </summary>
	private void CheckAllReady() {
		foreach (PlayerManager player in gameModel.playersList) {
			if (!player.readyToPlay) {
				return;
			}
		}

		Singleton<GameplayCanvasController>.Instance.HideLobby();
		SetGameState(GameState.TerrainMovingClose);
	}

	[PunRPC]
	private void FinishedMapSetup() {
		playersFinishedTerrainSetup++;
		if (PhotonNetwork.isMasterClient && playersFinishedTerrainSetup == connectedPlayers) {
			RunGameForEveryone();
		}
	}

	private void RunGameForEveryone() {
		photonView.RPC("RunGame", PhotonTargets.All);
	}

	[PunRPC]
	public void RunGame() {
		SetGameState(GameState.GameRunning);

		gameStartedTimeStamp = Time.time;
		gameStartEvent.Invoke();

		PlayerManager.LocalPlayerInstance.GetPhotonView().RPC("ResetParentSpawnPoint", PhotonTargets.All);
		ResetBotParentSpawnPoints();

		gameModel.alivePlayers = gameModel.players.Count;
		restartCollisionCoroutines();

		Singleton<GameplayCanvasController>.Instance.ShowMoneyPanel();
		Singleton<GameplayCanvasController>.Instance.ShowControls();
		Singleton<GameplayCanvasController>.Instance.HideLobby();
		Singleton<GameplayCanvasController>.Instance.ShowTimer();

		// cameraController is found in SetupLobbyState, so RunGame depends on a lobby setup having
		// run on this client.
		cameraController.enabled = true;
		UpdateCameraTargets();

		matchTimeRemaining = matchTimeInSeconds;

		Singleton<GameplayCanvasController>.Instance.lobby.UnreadyPlayer();
		PlayerManager.LocalPlayerManagerInstance.photonView.RPC("PropagateReadiness", PhotonTargets.All, false);

		Singleton<AudioManager>.Instance.PlayMusic(SceneManager.GetActiveScene().name, 1f);
	}

	/// <summary>
	/// Registers the player by its view ID in the model, the lobby and the canvas, then refreshes
	/// camera targets and collision handling.
	/// </summary>
	public void AddPlayer(GameObject newPlayer) {
		Debug.Log("AddPlayer");

		int playerViewID = newPlayer.GetPhotonView().viewID;
		gameModel.AddPlayer(playerViewID, newPlayer.GetComponent<PlayerManager>());
		Singleton<GameplayCanvasController>.Instance.lobby.TryAddPlayer(playerViewID);
		Singleton<GameplayCanvasController>.Instance.SetPlayerCanvas(newPlayer);

		UpdateCameraTargets();
		restartCollisionCoroutines();
	}

	/// <summary>
	/// Ignores null, the local player and unknown view IDs. A living player leaving a running match
	/// counts as a death when more than two players remain, otherwise this client is alone.
	/// Example: 3 players and a living one leaves, so alivePlayers drops and 2 remain.
	/// </summary>
	public void RemovePlayer(GameObject removedPlayer) {
		if (removedPlayer != null && removedPlayer != PlayerManager.LocalPlayerInstance) {
			Debug.Log("RemovePlayer");

			int playerViewID = removedPlayer.GetPhotonView().viewID;
			if (gameModel.players.ContainsKey(playerViewID)) {
				if (gameState == GameState.GameRunning && !isLeaving && gameModel.players[playerViewID].playerState != PlayerManager.PlayerState.isDead) {

					if (gameModel.players.Count > 2) {
						PlayerDied();
					} else {
						OnEveryoneLeft();
					}
				}

				Singleton<GameplayCanvasController>.Instance.lobby.RemovePlayer(playerViewID);
				gameModel.RemovePlayer(playerViewID);

				UpdateCameraTargets();

				if (playerListUpdatedEvent != null) {
					playerListUpdatedEvent.Invoke();
				}

				restartCollisionCoroutines();

				// Also catches a departure that the first check skipped, such as a dead opponent
				// leaving a running match so that only this client remains.
				if (gameModel.players.Count == 1 && gameState == GameState.GameRunning && !isLeaving) {
					OnEveryoneLeft();
				}

			}
		}
	}

	/// <summary>
	/// Closes the room so no one joins, then leaves after 3 seconds, which is when the dialog also
	/// hides.
	/// </summary>
	private void OnEveryoneLeft() {
		// The room is left from here on, so a second departure check doesn't run this again.
		isLeaving = true;
		Singleton<DialogCanvasController>.Instance.RequestInfoDialog("Everyone left!", "You are alone, game will soon exit");
		
		if (PhotonNetwork.room != null) {
			PhotonNetwork.room.IsOpen = false;
		}

		Invoke("LeaveRoom", 3);
		Singleton<DialogCanvasController>.Instance.HideInfoDialog(3);
	}

	[PunRPC]
	public void PlayerDied() {
		Debug.LogWarning("PlayerDied");

		if (gameModel.alivePlayers > 1) {
			gameModel.alivePlayers -= 1;

			if (gameState == GameState.GameRunning && gameModel.alivePlayers == 1) {
				SetGameState(GameState.GameEnded);
			}
		}
    }

	/// <summary>
	/// The winner is the top non-bot by kills minus deaths in a deathmatch; otherwise it is the
	/// player, bots included, with the latest DeathTime. Sending statistics here starts the PlayFab
	/// chain in HandleCallbackSuccess.
	/// </summary>
	private IEnumerator MatchEnded() {
		yield return new WaitForSeconds(matchEndedDelay);

		gameEndedEvent.Invoke();
		StopSynchronizingPositions();

		PlayerManager winner;
		if (isDeathmatch)
		{
			winner = GetPlayerInPosition(0);
		}
		else
		{
			winner = GetLastAlivePlayer();
		}
		winner.MoveToWinnerPosition(terrainManager.winnerTransform);

		// The local position is a zero-based index among human players, or -1 if the local player
		// is not in that list.
		Singleton<GameplayCanvasController>.Instance.ShowEndRoundUI(GetBestPlayerName(), GetLocalPlayerPosition(), timeOnEndRound, LoadRandomMap);
		Singleton<GameplayCanvasController>.Instance.HideControls();
		Singleton<GameplayCanvasController>.Instance.HideTimer();

		PF_PlayerData.UpdateUserStatistics(GetUserMatchStatistics());

		Singleton<AudioManager>.Instance.Play("MatchEnded",1f);

		if (PlayerManager.LocalPlayerManagerInstance != null) {
			PlayerManager.LocalPlayerManagerInstance.photonView.RPC("DisablePositionSynchronization", PhotonTargets.All);
			PlayerManager.LocalPlayerManagerInstance.photonView.RPC("Reset", PhotonTargets.All);
		}

		Singleton<GameplayCanvasController>.Instance.lobby.ResetPlayers();
    }

	/// <summary>
	/// The dictionary keys match the statistic names read in Start and HandleCallbackSuccess.
	/// </summary>
	private Dictionary<string, int> GetUserMatchStatistics() {
		Dictionary<string, int> stats = new Dictionary<string, int>() { { "Kills", PlayerManager.LocalPlayerManagerInstance.kills }, { "Deaths", PlayerManager.LocalPlayerManagerInstance.deaths }};
		if (OnStatsUpdated != null) {
			OnStatsUpdated(PlayerManager.LocalPlayerManagerInstance.kills, PlayerManager.LocalPlayerManagerInstance.deaths);
		}
		return stats;
	}

	/// <summary>
	/// Steps through the end-of-match chain: statistics saved, then rewards, then statistics and
	/// user data. It then shows the experience bar and, outside deathmatch, fires event 10, which
	/// refreshes statistics and then the leaderboard. Human count is players minus bots, so 4
	/// players with 1 bot gives 3.
	/// </summary>
	private void HandleCallbackSuccess(string details, PlayFabAPIMethods method, MessageDisplayStyle displayStyle) {
		if (method == PlayFabAPIMethods.UpdateUserStatistics) {
			int humanPlayers = gameModel.players.Count - GetBotPlayers().Count;
			PF_PlayerData.CalculateMatchRewards(GetLocalPlayerPosition(), humanPlayers);
		} else if (method == PlayFabAPIMethods.GetMatchRewards) {
			PF_PlayerData.GetUserStatistics();
            PF_PlayerData.GetUserReadOnlyData();
		} else if (method == PlayFabAPIMethods.GetUserData && gameState == GameState.GameEnded) {
			Singleton<GameplayCanvasController>.Instance.ShowExperienceBar(PF_PlayerData.playerDisplayData.ExperienceGainedLastMatch, () => PF_PlayerData.playerDisplayData.PlayerLevel++);

			if (!isDeathmatch) {
				triggerUpdateRanksEvent();
			}
		} else if (method == PlayFabAPIMethods.GetUserStatistics && areRankpointsCalculated) {
			Singleton<GameplayCanvasController>.Instance.endRoundUI.scorePanel.UpdateScoreValue(PF_PlayerData.playerStatistics["RankPoints"]);
			StartCoroutine(GetLeaderboardDelayed());
		} else if (method == PlayFabAPIMethods.GetLeaderboardAroundCharacter && areRankpointsCalculated) {
			// Previous minus current position, so moving from 12 to 9 gives +3.
			int rankChange = PF_PlayerData.playerDisplayData.PreviousLeaderboardPosition - PF_PlayerData.playerDisplayData.CurrentLeaderboardPosition;
			Debug.LogError("leaderboard change: " + rankChange);
			Singleton<GameplayCanvasController>.Instance.endRoundUI.ShowRankChange(rankChange);
		}
	}

	/// <summary>
	/// Counts players with strictly more kills and offsets by empty slots. Example: max 4, 3
	/// present and 1 ahead gives 4 - 3 + 1 + 1 = 3.
	/// </summary>
	private int GetPlayerPositionInMatch() {
        int index = 0;

        int myKills = PlayerManager.LocalPlayerManagerInstance.kills;

        // try to see how many are ahead
        foreach (PlayerManager player in gameModel.playersList) {
            if (player.kills > myKills) {
                index++;
            }
        }

        return gameModel.maxPlayerCount - gameModel.players.Count + index + 1;
    }

	private string GetBestPlayerName() {
		List<PlayerManager> orderedPlayers = GetSortedPlayers();
		// Returns the GameObject name of the top non-bot player.
		return orderedPlayers[0].name;
	}

	public PlayerManager GetPlayerInPosition(int position)
	{
		List<PlayerManager> players = GetSortedPlayers();
		return players[position];
	}

	public PlayerManager GetLastAlivePlayer()
	{
		// Includes bots, unlike the default of GetSortedPlayers.
		var lastPlayersAlive = gameModel.playersList.OrderByDescending(p => p.DeathTime);
		return lastPlayersAlive.First<PlayerManager>();
	}

	private int GetLocalPlayerPosition() {
		var orderedPlayers = GetSortedPlayers();
		return orderedPlayers.FindIndex(x => x == PlayerManager.LocalPlayerManagerInstance);
	}

	/// <summary>
	/// Both branches build a new list with ToList, so removing bots never changes
	/// gameModel.playersList. The sort is stable. Example: A with 5 kills and 2 deaths scores 3 and
	/// B with 4 kills and 0 deaths scores 4, so B comes first.
	/// </summary>
	public List<PlayerManager> GetSortedPlayers(bool withBots = false) {
		var orderedPlayers = gameModel.playersList;
		if (isDeathmatch)
		{
			orderedPlayers = orderedPlayers.OrderByDescending(x => x.kills - x.deaths).ToList<PlayerManager>();
		}
		else
		{
			orderedPlayers = orderedPlayers.OrderByDescending(p => p.DeathTime).ToList<PlayerManager>();
		}

		if (!withBots) {
			for (int i=orderedPlayers.Count-1; i>=0; i--) {
				if (orderedPlayers[i].isBot) {
					orderedPlayers.RemoveAt(i);
				}
			}
		}

		return orderedPlayers;
	}

	private void UpdateCameraTargets() {
		// A new list is built on each call, so players that have been removed drop out of the
		// camera targets.
		cameraController.targets = new List<Transform>();

		foreach (PlayerManager player in gameModel.playersList) {
			cameraController.targets.Add(player.transform);
		}
	}

	public override void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
		// The new master restarts collision handling, since only the master runs it.
		if (PhotonNetwork.isMasterClient) {
			restartCollisionCoroutines();
		}
	}

	/// <summary>
	/// Only the master raises event 10, reliably, to every client including itself, and forwards it
	/// to the webhook.
	/// </summary>
	private void triggerUpdateRanksEvent() {
		if (PhotonNetwork.isMasterClient) {
			byte eventCode = 10;
			bool reliable = true;
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions { ForwardToWebhook = true, Receivers = ReceiverGroup.All };
			PhotonNetwork.RaiseEvent(eventCode, null, reliable, raiseEventOptions);
		}
	}

	/// <summary>
	/// Event 10 enables the rank branches and fetches statistics half a second later.
	/// </summary>
	public void OnEvent(byte eventCode, object content, int senderId) {
		if (eventCode == 10) {
			areRankpointsCalculated = true;
			StartCoroutine(DelayedGetStatisticsCR());
		}
	}

	private IEnumerator DelayedGetStatisticsCR() {
		yield return new WaitForSeconds(0.5f);
		PF_PlayerData.GetUserStatistics();
	}

	private IEnumerator GetLeaderboardDelayed() {
		yield return new WaitForSeconds(1f);

		PF_PlayerData.GetUserLeaderboardPosition("RankPoints", 1);
	}


	[PunRPC]
	private void SetGameState(GameState state) {
		if (gameState == state) {
			return;
		}

		if (state == GameState.ShowingAd) {
			Debug.Log("State == ShowingAd");
		}

		if (state == GameState.InLobby) {
			Debug.Log("State == InLobby");

			PF_FriendsData.CurrentStatus = FriendEntry.UserStatus.InLobby;
			SetupLobbyState();
		} else if (state == GameState.TerrainMovingClose) {
			Debug.Log("State == TerrainMovingClose");
			Singleton<AudioManager>.Instance.Play("Gong", 1f);

			PF_FriendsData.CurrentStatus = FriendEntry.UserStatus.Playing;
			terrainManager.StartMovingTilesClose();
			// The room is closed once the terrain starts closing, so no one can join mid-match.
			PhotonNetwork.room.IsOpen = false;
		} else if (state == GameState.GameRunning) {
			Debug.Log("State == GameRunning");

		} else if (state == GameState.GameEnded) {
			Debug.Log("State == GameEnded");
			StartCoroutine(MatchEnded());
		}

		gameState = state;
	}

	/// <summary>
	/// Runs on each map load. The camera and terrain are looked up again because a scene load
	/// replaces them. Spawn points are sorted by id so indices agree between clients, and the room
	/// is reopened for joiners.
	/// </summary>
	private void SetupLobbyState() {
		Debug.Log("SetupLobbyState");
		timesLoadedMap += 1;
		areRankpointsCalculated = false;

		allReadyEvent = new UnityEvent();

		cameraController = FindObjectOfType<OrthoCamCenterController>();
		terrainManager = FindObjectOfType<TerrainManager>();

		// Added on the newly found terrain manager, so each map sends FinishedMapSetup to the
		// master once its tiles have closed.
		terrainManager.onTilesMovedClose.AddListener(delegate { photonView.RPC("FinishedMapSetup", PhotonTargets.MasterClient); });

		gameModel.spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint").ToList();
		gameModel.spawnPoints.Sort((x1, x2) => x1.GetComponent<SpawnPoint>().id.CompareTo(x2.GetComponent<SpawnPoint>().id));

		SpawnLocalPlayer();

		playersFinishedTerrainSetup = 0;
		UpdateCameraTargets();

		Singleton<GameplayCanvasController>.Instance.HideMoneyPanel();
		Singleton<GameplayCanvasController>.Instance.ShowLobby(playerListUpdatedEvent);
		Singleton<GameplayCanvasController>.Instance.HideTimer();

		PF_PlayerData.GetUserLeaderboardPosition("RankPoints", 1);

		terrainManager.MoveTilesApart();

		PlayerManager.LocalPlayerManagerInstance.ResetStats();

		Coin.timesCollected = 0;

		PhotonNetwork.room.IsOpen = true;

		Singleton<AudioManager>.Instance.StopMusic();

		PunBehaviourSingleton<PlayerAchievementListener>.Instance.ResetValues();

	}

	/// <summary>
	/// Disables each player's PhotonTransformView; StartSynchronizingPositions below re-enables
	/// them.
	/// </summary>
	private void StopSynchronizingPositions() {
		foreach (PlayerManager player in gameModel.playersList) {
			var photonTransformView = player.GetComponent<PhotonTransformView>();
			photonTransformView.enabled = false;
		}
	}

	private void StartSynchronizingPositions() {
		foreach (PlayerManager player in gameModel.playersList) {
			var photonTransformView = player.GetComponent<PhotonTransformView>();
			photonTransformView.enabled = true;
		}
	}

	/// <summary>
	/// Every synchronizationDelay seconds, pending gold is pushed if any exists; the loop ends only
	/// when this object is destroyed.
	/// </summary>
	private IEnumerator SynchronizeGold(float synchronizationDelay) {
		while (true) {
			if (Coin.notSynchronizedAmount > 0) {
				SynchronizeGold();
			}

			yield return new WaitForSeconds(synchronizationDelay);
		}
	}

	/// <summary>
	/// Sends the pending amount and zeroes it. Example: 25 pending becomes AddCurrency("GO", 25),
	/// and the pending count is then 0.
	/// </summary>
	private void SynchronizeGold() {
		PF_PlayerData.AddCurrency("GO", Coin.notSynchronizedAmount);
		Coin.notSynchronizedAmount = 0;
	}
}
