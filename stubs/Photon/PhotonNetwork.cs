// Stand-in for Photon PUN classic: PhotonNetwork, rooms and players, with Photon's servers inside this process and one local client.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum ClientState
{
    Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver, ConnectingToGameserver, ConnectedToGameserver,
    Joining, Joined, Leaving, DisconnectingFromGameserver, ConnectingToMasterserver, QueuedComingFromGameserver, Disconnecting, Disconnected,
    ConnectedToMaster, ConnectingToNameServer, ConnectedToNameServer, DisconnectingFromNameServer, Authenticating
}
public enum DisconnectCause { ExceptionOnConnect = 1023, Exception = 1026, DisconnectByServerTimeout = 1041, DisconnectByServerLogic = 1043, InvalidAuthentication = 32767 }
public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }
public enum EventCaching : byte { DoNotCache = 0, AddToRoomCache = 4, AddToRoomCacheGlobal = 5, RemoveFromRoomCache = 6 }
public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
    public string Name = "";
    public LobbyType Type;
    public TypedLobby() { }
    public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsOpen = true;
    public bool IsVisible = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class RaiseEventOptions
{
    public static readonly RaiseEventOptions Default = new RaiseEventOptions();
    public EventCaching CachingOption;
    public byte InterestGroup;
    public int[] TargetActors;
    public ReceiverGroup Receivers;
    public bool ForwardToWebhook;
}

/// <summary>A room of the in-process server; the local player is its only member and its master client.</summary>
public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterClientId, nextActor = 1;

    public string Name { get; internal set; }
    public bool IsOpen { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public int MaxPlayers { get; set; }
    public int PlayerCount => players.Count;
    public Hashtable CustomProperties { get; } = new Hashtable();
    public string[] PropertiesListedInLobby { get; set; } = new string[0];

    /// <summary>
    /// webForward is ignored here; in PUN it asks the server to forward the change to the app's
    /// webhooks.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (PhotonNetwork.Merge(CustomProperties, propertiesToSet, expectedValues))
            PhotonNetwork.Later(() => Engine.SendToAll("OnPhotonCustomRoomPropertiesChanged", propertiesToSet));
    }

    public override string ToString() => "Room: '" + Name + "' " + (IsVisible ? "visible" : "hidden") + "," + (IsOpen ? "open" : "closed") + " " + PlayerCount + "/" + MaxPlayers + " players.";
}

public class PhotonPlayer
{
    string nickName = "";

    public PhotonPlayer(bool isLocal, int actorID, string name) { IsLocal = isLocal; ID = actorID; nickName = name ?? ""; }

    public int ID { get; internal set; }
    public readonly bool IsLocal;
    public string NickName { get => nickName; set => nickName = value ?? ""; }
    public string UserId { get; internal set; }
    public bool IsMasterClient => PhotonNetwork.masterClient == this;
    /// <summary>
    /// Fixed at false here; in PUN it is true for a player who has left a room that keeps inactive
    /// players for a time and may still rejoin it.
    /// </summary>
    public bool IsInactive => false;
    public Hashtable CustomProperties { get; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (PhotonNetwork.Merge(CustomProperties, propertiesToSet, expectedValues) && PhotonNetwork.room != null)
            PhotonNetwork.Later(() => Engine.SendToAll("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { this, propertiesToSet } }));
    }

    public static PhotonPlayer Find(int ID) => PhotonNetwork.room?.players.FirstOrDefault(p => p.ID == ID);

    public override string ToString() => "#" + ID.ToString("00") + " '" + NickName + "'" + (IsMasterClient ? "(master)" : "");
}

/// <summary>The connection's figures; RoundTripTime and RoundTripTimeVariance are stand-in settings (GetPing reads RoundTripTime).</summary>
public class NetworkingPeer
{
    public int RoundTripTime { get; set; } = PhotonNetwork.DefaultPing;
    public int RoundTripTimeVariance { get; set; } = PhotonNetwork.DefaultPingVariance;
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);
    public const int MAX_VIEW_IDS = 1000;
    internal const int DefaultPing = 30, DefaultPingVariance = 5;

    /// <summary>Stand-in hook: checks a custom-authentication token (user id from AuthValues "username" or UserId, token from "token").
    /// When set and AuthValues carry a token, a refused token gives OnCustomAuthenticationFailed and no connection. Kept by Engine.Reset.</summary>
    public static Func<string, string, bool> CustomAuthenticationValidator;
    /// <summary>Stand-in hook: raised (on the server's later frame) for each RaiseEvent sent with ForwardToWebhook: code, content, the sender's user id. Kept by Engine.Reset.</summary>
    public static event Action<byte, object, string> WebhookForwarded;

    public static EventCallback OnEventCall;
    public static NetworkingPeer networkingPeer { get; private set; } = new NetworkingPeer();
    public static AuthenticationValues AuthValues { get; set; }
    public static string gameVersion { get; set; }
    public static bool autoJoinLobby { get; set; } = true;
    public static bool automaticallySyncScene { get; set; }
    public static bool autoCleanUpPlayerObjects { get; set; } = true;
    public static PhotonLogLevel logLevel { get; set; }
    public static int sendRate { get; set; } = 20;
    public static int sendRateOnSerialize { get; set; } = 10;
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1, "");
    public static Room room { get; private set; }

    static ClientState state = ClientState.PeerCreated;
    static bool offline;
    static int epoch;
    static float serializeTimer;
    static readonly List<Room> rooms = new List<Room>();
    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static readonly List<GameObject> instantiated = new List<GameObject>();
    static readonly Dictionary<(Type, string), MethodInfo[]> rpcMethods = new Dictionary<(Type, string), MethodInfo[]>();

    static PhotonNetwork()
    {
        Engine.Ticked += SerializeViews;
        Engine.Resetting += ResetState;
    }

    static void ResetState()
    {
        epoch++;
        state = ClientState.PeerCreated;
        offline = false; serializeTimer = 0;
        rooms.Clear(); views.Clear(); instantiated.Clear();
        room = null;
        player = new PhotonPlayer(true, -1, "");
        networkingPeer = new NetworkingPeer();
        AuthValues = null; gameVersion = null; OnEventCall = null;
        autoJoinLobby = true; automaticallySyncScene = false; autoCleanUpPlayerObjects = true;
        logLevel = PhotonLogLevel.ErrorsOnly; sendRate = 20; sendRateOnSerialize = 10;
    }

    // ---------- state ----------
    public static ClientState connectionStateDetailed => state;
    public static ConnectionState connectionState
        => state == ClientState.PeerCreated || state == ClientState.Disconnected ? ConnectionState.Disconnected
         : state == ClientState.ConnectingToNameServer ? ConnectionState.Connecting
         : state == ClientState.Disconnecting ? ConnectionState.Disconnecting : ConnectionState.Connected;
    public static bool connected => offline || connectionState == ConnectionState.Connected;
    public static bool connecting => state == ClientState.ConnectingToNameServer;
    public static bool insideLobby => state == ClientState.JoinedLobby;
    public static bool inRoom => state == ClientState.Joined;
    public static bool isMasterClient => offline || (room != null && room.masterClientId == player.ID);
    public static PhotonPlayer masterClient => room != null ? PhotonPlayer.Find(room.masterClientId) : offline ? player : null;
    public static PhotonPlayer[] playerList => room != null ? room.players.ToArray() : new PhotonPlayer[0];
    public static PhotonPlayer[] otherPlayers => room != null ? room.players.Where(p => !p.IsLocal).ToArray() : new PhotonPlayer[0];
    public static string playerName { get => player.NickName; set => player.NickName = value; }
    /// <summary>
    /// This is local unscaled time here, not PUN's server time, which every client in the room
    /// shares and can compare.
    /// </summary>
    public static double time => Time.unscaledTime;
    public static int GetPing() => networkingPeer.RoundTripTime;

    /// <summary>Offline mode: counts as connected to the master at once (OnConnectedToMaster on the next frame); RPCs run locally even outside a room.</summary>
    public static bool offlineMode
    {
        get => offline;
        set
        {
            if (value == offline) return;
            if (!value) { Disconnect(); return; }
            if (connectionState != ConnectionState.Disconnected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            offline = true;
            state = ClientState.ConnectedToMaster;
            Later(() => Engine.SendToAll("OnConnectedToMaster"));
        }
    }

    /// <summary>Runs an action on a later frame, as a server reply arrives; dropped if the client disconnected meanwhile.</summary>
    internal static void Later(Action action)
    {
        int e = epoch;
        Engine.Post(() => { if (e == epoch) action(); });
    }

    // ---------- connecting ----------
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        // No PhotonServerSettings are read and no app id or region is checked here, unlike PUN,
        // which connects with the app id and region from its settings asset.
        PhotonNetwork.gameVersion = gameVersion;
        state = ClientState.ConnectingToNameServer;
        // The state jumps from ConnectingToNameServer to master or lobby one frame later in
        // FinishConnect; PUN passes through its name-server, authentication and master-server
        // states, and each of them shows in connectionStateDetailed.
        Later(FinishConnect);
        return true;
    }

    static void FinishConnect()
    {
        Engine.SendToAll("OnConnectedToPhoton");
        string userId = AuthValues?.UserId;
        if (string.IsNullOrEmpty(userId)) userId = AuthValues?.GetAuthParameter("username");
        string token = AuthValues?.GetAuthParameter("token");
        if (CustomAuthenticationValidator != null && token != null && !CustomAuthenticationValidator(userId, token))
        {
            state = ClientState.Disconnected;
            Engine.SendToAll("OnCustomAuthenticationFailed", "Custom authentication failed: the token was refused.");
            Engine.SendToAll("OnDisconnectedFromPhoton");
            return;
        }
        if (AuthValues != null && string.IsNullOrEmpty(AuthValues.UserId)) AuthValues.UserId = userId;
        player.UserId = userId;
        BackOnMaster();
    }

    static void BackOnMaster()
    {
        state = autoJoinLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
        Engine.SendToAll(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
    }

    public static void Disconnect()
    {
        if (connectionState == ConnectionState.Disconnected || state == ClientState.Disconnecting) return;
        bool wasInRoom = room != null;
        offline = false;
        epoch++;
        state = ClientState.Disconnecting;
        Later(() =>
        {
            if (wasInRoom) LeaveNow();
            state = ClientState.Disconnected;
            Engine.SendToAll("OnDisconnectedFromPhoton");
        });
    }

    // ---------- rooms ----------
    static bool Ready(string operation)
    {
        if (state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby) return true;
        Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
        return false;
    }

    static bool Full(Room r) => r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers;

    static void Fail(ClientState back, string callback, short code, string message)
    {
        state = back;
        Engine.SendToAll(callback, new object[] { new object[] { code, message } });
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!Ready("CreateRoom")) return false;
        ClientState back = state;
        // typedLobby is ignored here; in PUN the new room is listed in that lobby.
        RoomOptions options = roomOptions ?? new RoomOptions();
        state = ClientState.Joining;
        Later(() =>
        {
            string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
            if (rooms.Any(r => r.Name == name)) { Fail(back, "OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist."); return; }
            var created = new Room { Name = name, MaxPlayers = options.MaxPlayers, IsOpen = options.IsOpen, IsVisible = options.IsVisible, PropertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0] };
            Merge(created.CustomProperties, options.CustomRoomProperties, null);
            rooms.Add(created);
            Enter(created, true);
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!Ready("JoinRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?"); return false; }
        ClientState back = state;
        state = ClientState.Joining;
        Later(() =>
        {
            Room r = rooms.FirstOrDefault(x => x.Name == roomName);
            if (r == null) Fail(back, "OnPhotonJoinRoomFailed", 32758, "Game does not exist");
            else if (!r.IsOpen) Fail(back, "OnPhotonJoinRoomFailed", 32764, "Game closed");
            else if (Full(r)) Fail(back, "OnPhotonJoinRoomFailed", 32765, "Game full");
            else Enter(r, false);
        });
        return true;
    }

    public static bool JoinRandomRoom() => JoinRandomRoom(null, 0);
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!Ready("JoinRandomRoom")) return false;
        ClientState back = state;
        state = ClientState.Joining;
        Later(() =>
        {
            // Expected properties are matched against all of the room's custom properties here; on
            // Photon's server, only properties listed for the lobby (CustomRoomPropertiesForLobby)
            // can filter a random join.
            Room r = rooms.FirstOrDefault(x => x.IsOpen && x.IsVisible && !Full(x) && (expectedMaxPlayers == 0 || x.MaxPlayers == expectedMaxPlayers)
                && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(e => Equals(x.CustomProperties[e.Key], e.Value))));
            if (r == null) Fail(back, "OnPhotonRandomJoinFailed", 32760, "No match found");
            else Enter(r, false);
        });
        return true;
    }

    static void Enter(Room r, bool created)
    {
        player.ID = r.nextActor++;
        r.players.Add(player);
        if (PhotonPlayer.Find(r.masterClientId) == null || r.masterClientId == player.ID) r.masterClientId = player.ID;
        room = r;
        state = ClientState.Joined;
        if (created) Engine.SendToAll("OnCreatedRoom");
        Engine.SendToAll("OnJoinedRoom");
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        // becomeInactive is ignored here; in PUN it decides whether the player may stay inactive
        // in the room and rejoin it.
        if (state == ClientState.Leaving) return false;
        if (state != ClientState.Joined)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + state);
            return false;
        }
        state = ClientState.Leaving;
        Later(() =>
        {
            LeaveNow();
            state = ClientState.ConnectingToMasterserver;
            Later(BackOnMaster);
        });
        return true;
    }

    /// <summary>Leaves the room on the server, cleans up the networked objects and tells the scripts (OnLeftRoom).</summary>
    static void LeaveNow()
    {
        room.players.Remove(player);
        if (room.players.Count == 0) rooms.Remove(room);
        if (autoCleanUpPlayerObjects)
            foreach (GameObject go in instantiated) if (go != null) UnityEngine.Object.Destroy(go);
        instantiated.Clear();
        room = null;
        player.ID = -1;
        Engine.SendToAll("OnLeftRoom");
    }

    internal static bool Merge(Hashtable target, Hashtable properties, Hashtable expected)
    {
        if (properties == null) return false;
        if (expected != null && expected.Any(e => !Equals(target[e.Key], e.Value))) return false;
        foreach (var e in properties)
            if (e.Value == null) target.Remove(e.Key); else target[e.Key] = e.Value;
        return true;
    }

    /// <summary>
    /// Loads the scene directly, and automaticallySyncScene has no effect here; in PUN, LoadLevel
    /// on the master client makes the other clients in the room load the same scene.
    /// </summary>
    public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);
    public static void LoadLevel(int levelNumber) => SceneManager.LoadScene(levelNumber);

    // ---------- networked objects ----------
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        // group is ignored here; PUN sends the instantiation in that interest group.
        if (!inRoom) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state); return null; }
        return Spawn(prefabName, position, rotation, data, player.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!inRoom) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state); return null; }
        if (!isMasterClient) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room."); return null; }
        return Spawn(prefabName, position, rotation, data, 0);
    }

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, int owner)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)"); return null; }
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        if (prefabViews.Length == 0) { Debug.LogError("PhotonNetwork.Instantiate() can only instantiate objects with a PhotonView component. This prefab does not have one: " + prefabName); return null; }

        // As PUN does: the prefab's views carry the new ids while it is cloned, so the copies have them before Awake.
        var ids = new List<int>();
        foreach (PhotonView _ in prefabViews) ids.Add(FreeViewId(owner, ids));
        var saved = prefabViews.Select(v => (v.viewIdField, v.ownerId, v.instantiationId, v.instantiationData)).ToArray();
        GameObject go;
        try
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                prefabViews[i].viewIdField = ids[i];
                prefabViews[i].ownerId = owner;
                prefabViews[i].instantiationId = ids[0];
                prefabViews[i].instantiationData = data;
            }
            go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            for (int i = 0; i < prefabViews.Length; i++)
                (prefabViews[i].viewIdField, prefabViews[i].ownerId, prefabViews[i].instantiationId, prefabViews[i].instantiationData) = saved[i];
        }
        PhotonView[] goViews = go.GetComponentsInChildren<PhotonView>(true);
        foreach (PhotonView v in goViews) Register(v);
        instantiated.Add(go);
        var info = new PhotonMessageInfo(player, time, goViews[0]);
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnPhotonInstantiate", new object[] { info });
        return go;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView != null) Destroy(targetView.gameObject);
        else Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) { Debug.LogError("Failed to 'network-remove' GameObject because it's null."); return; }
        PhotonView[] pvs = targetGo.GetComponentsInChildren<PhotonView>(true);
        if (pvs.Length == 0) { Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo); return; }
        if (inRoom)
        {
            if (!pvs[0].isMine) { Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + pvs[0]); return; }
            if (pvs[0].instantiationId < 1) { Debug.LogError("Failed to 'network-remove' GameObject because it is missing a valid InstantiationId on view: " + pvs[0] + ". Not Destroying GameObject or PhotonViews!"); return; }
        }
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    // ---------- view ids ----------
    /// <summary>The lowest free id in the owner's range: 1..999 for scene views, actor*1000+1.. for a player's.</summary>
    internal static int FreeViewId(int owner, List<int> taken = null)
    {
        for (int n = 1; n < MAX_VIEW_IDS; n++)
        {
            int id = owner * MAX_VIEW_IDS + n;
            if ((taken == null || !taken.Contains(id)) && FindView(id) == null) return id;
        }
        Debug.LogError("AllocateViewID() failed. Out of view ids for owner " + owner + ".");
        return 0;
    }

    internal static PhotonView FindView(int id) => views.TryGetValue(id, out PhotonView v) && v != null ? v : null;

    internal static void Register(PhotonView v)
    {
        int id = v.viewIdField;
        if (id == 0) return;
        if (views.TryGetValue(id, out PhotonView old) && old != null && !ReferenceEquals(old, v))
            Debug.LogError("PhotonView ID duplicate found: " + id + ". New: " + v + " old: " + old + ". Maybe one wasn't destroyed on scene load?! Check for 'DontDestroyOnLoad'. Destroying old entry, adding new.");
        views[id] = v;
    }

    internal static void Unregister(PhotonView v)
    {
        if (views.TryGetValue(v.viewIdField, out PhotonView o) && ReferenceEquals(o, v)) views.Remove(v.viewIdField);
    }

    // ---------- RPCs and events ----------
    internal static void Rpc(PhotonView view, string methodName, PhotonTargets? targets, PhotonPlayer targetPlayer, object[] parameters)
    {
        if (!inRoom && !offline)
        {
            if (!connected) Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
            else Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return;
        }
        if (targets == null)
        {
            if (targetPlayer == null) Debug.LogError("RPC \"" + methodName + "\" failed: the target player is null.");
            else if (targetPlayer.IsLocal) ExecuteRpc(view, methodName, parameters);
            return;
        }
        switch (targets.Value)
        {
            case PhotonTargets.All: case PhotonTargets.AllBuffered: case PhotonTargets.MasterClient:
                ExecuteRpc(view, methodName, parameters);
                break;
            case PhotonTargets.AllViaServer: case PhotonTargets.AllBufferedViaServer:
                Room r = room;
                Later(() =>
                {
                    if (room != r) return;
                    if (view == null) Debug.LogWarning("Received RPC \"" + methodName + "\" for a PhotonView that does not exist!");
                    else ExecuteRpc(view, methodName, parameters);
                });
                break;
        }
    }

    static void ExecuteRpc(PhotonView view, string methodName, object[] args)
    {
        if (view == null) return;
        args = args ?? new object[0];
        var info = new PhotonMessageInfo(player, time, view);
        int found = 0;
        foreach (MonoBehaviour mb in view.gameObject.GetComponents<MonoBehaviour>())
            foreach (MethodInfo m in RpcMethods(mb.GetType(), methodName))
            {
                object[] call = BindRpc(m.GetParameters(), args, info);
                if (call == null) continue;
                found++;
                try { if (m.Invoke(mb, call) is IEnumerator routine) mb.StartCoroutine(routine); }
                catch (TargetInvocationException e) { Engine.LogException(e.InnerException ?? e, mb); }
            }
        if (found == 0)
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: "
                + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
    }

    static object[] BindRpc(ParameterInfo[] ps, object[] args, PhotonMessageInfo info)
    {
        bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
        if (ps.Length != args.Length && !withInfo) return null;
        for (int i = 0; i < args.Length; i++)
        {
            Type t = ps[i].ParameterType;
            bool fits = args[i] == null ? !t.IsValueType : t.IsInstanceOfType(args[i]) || (t.IsEnum && Enum.GetUnderlyingType(t) == args[i].GetType());
            if (!fits) return null;
        }
        if (!withInfo) return args;
        var call = new object[ps.Length];
        args.CopyTo(call, 0);
        call[args.Length] = info;
        return call;
    }

    static MethodInfo[] RpcMethods(Type type, string name)
    {
        if (rpcMethods.TryGetValue((type, name), out MethodInfo[] found)) return found;
        var list = new List<MethodInfo>();
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && m.IsDefined(typeof(PunRPC), true) && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
        return rpcMethods[(type, name)] = list.ToArray();
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (!inRoom || eventCode >= 200)
        {
            Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
            return false;
        }
        // sendReliable and the options' InterestGroup and CachingOption are ignored here; PUN uses
        // them for the delivery mode, interest groups and the room's event cache.
        RaiseEventOptions o = options ?? RaiseEventOptions.Default;
        bool here = o.TargetActors != null ? o.TargetActors.Contains(player.ID) : o.Receivers != ReceiverGroup.Others;
        Room r = room;
        int sender = player.ID;
        string userId = player.UserId;
        if (o.ForwardToWebhook) Later(() => WebhookForwarded?.Invoke(eventCode, eventContent, userId));
        if (here) Later(() => { if (room == r) OnEventCall?.Invoke(eventCode, eventContent, sender); });
        return true;
    }

    // ---------- serialization ----------
    static void SerializeViews()
    {
        if (!inRoom || sendRateOnSerialize <= 0) { serializeTimer = 0; return; }
        float interval = 1f / sendRateOnSerialize;
        serializeTimer += Time.unscaledDeltaTime;
        if (serializeTimer < interval - 1e-5f) return;
        serializeTimer = Math.Max(0, Math.Min(serializeTimer - interval, interval));
        foreach (PhotonView v in views.Values.ToArray())
            if (v != null && v.gameObject.activeInHierarchy && v.synchronization != ViewSynchronization.Off && v.isMine) v.Serialize();
    }
}
