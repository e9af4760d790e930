// Stand-in for Photon PUN classic: PhotonView, PunBehaviour, [PunRPC], PhotonMessageInfo, PhotonStream, PhotonTransformView.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Imitates the PUN classic view layer for one client: a PhotonView registers itself with
/// PhotonNetwork under its id and routes its RPC calls there, Serialize hands a writing stream to
/// the observed components and then drops it, and PunBehaviour supplies empty callbacks.
/// </summary>
public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;
    readonly double sentTime;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view) { sender = player; sentTime = timestamp; photonView = view; }

    public double timestamp => sentTime;
    public override string ToString() => "[PhotonMessageInfo: Sender='" + sender + "' Senttime=" + timestamp + "]";
}

/// <summary>The values a view writes for the others; this client only writes (there is nobody to read them).</summary>
public class PhotonStream
{
    readonly List<object> data;
    int readIndex;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get; }
    public bool isReading => !isWriting;
    public int Count => data.Count;

    public void SendNext(object obj)
    {
        if (!isWriting) { Debug.LogError("Error: you cannot write/send to this stream as it's not writing. Check isWriting."); return; }
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (isWriting) { Debug.LogError("Error: you cannot read this stream for data as it's writing. Check isWriting."); return null; }
        return data[readIndex++];
    }
}

/// <summary>Identifies an object across the network. Scene views get the lowest free id (1..999) when theirs is unset;
/// PhotonNetwork.Instantiate gives ids from the owner's range (actor*1000 + n).</summary>
public class PhotonView : MonoBehaviour
{
    [SerializeField] internal int viewIdField;
    public int ownerId;
    public int instantiationId;
    public object[] instantiationData;
    public ViewSynchronization synchronization = ViewSynchronization.UnreliableOnChange;
    public List<Component> ObservedComponents = new List<Component>();

    public int viewID
    {
        get
        {
            // Unlike PUN, whose getter only returns the stored id, this getter gives an unset id
            // on a live, non-asset object the lowest free id and registers the view under it.
            if (viewIdField == 0 && go != null && !go.isAsset && !destroyed) viewID = PhotonNetwork.FreeViewId(0);
            return viewIdField;
        }
        set
        {
            PhotonNetwork.Unregister(this);
            viewIdField = value;
            ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
            if (go != null && !go.isAsset && !destroyed) PhotonNetwork.Register(this);
        }
    }

    public PhotonView photonView => this;
    public int CreatorActorNr => viewID / PhotonNetwork.MAX_VIEW_IDS;
    public bool isSceneView => CreatorActorNr == 0;
    public PhotonPlayer owner => PhotonPlayer.Find(ownerId);
    public bool isOwnerActive => ownerId != 0 && PhotonPlayer.Find(ownerId) != null;
    public bool isMine => (ownerId != 0 && ownerId == PhotonNetwork.player.ID) || (!isOwnerActive && PhotonNetwork.isMasterClient);

    void Awake()
    {
        if (viewID != 0) PhotonNetwork.Register(this);
    }

    void OnDestroy() => PhotonNetwork.Unregister(this);

    public void RPC(string methodName, PhotonTargets target, params object[] parameters) => PhotonNetwork.Rpc(this, methodName, target, null, parameters);
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) => PhotonNetwork.Rpc(this, methodName, null, targetPlayer, parameters);

    public static PhotonView Find(int viewID) => PhotonNetwork.FindView(viewID);
    public static PhotonView Get(Component component) => component.GetComponent<PhotonView>();
    public static PhotonView Get(GameObject gameObj) => gameObj.GetComponent<PhotonView>();

    /// <summary>Calls OnPhotonSerializeView with a writing stream on the observed components (by default the scripts here that define it).</summary>
    internal void Serialize()
    {
        IEnumerable<Component> observed = ObservedComponents != null && ObservedComponents.Any(c => c != null)
            ? ObservedComponents.Where(c => c != null)
            : GetComponents<MonoBehaviour>().Where(m => Engine.FindMethod(m.GetType(), "OnPhotonSerializeView", 2) != null);
        var stream = new PhotonStream(true, null);
        var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
        foreach (Component c in observed.ToArray())
            if (!(c is Behaviour b) || b.enabled) Engine.Send(c, "OnPhotonSerializeView", new object[] { stream, info });
    }

    public override string ToString() => "View (" + viewIdField + ") on " + (go != null ? go.name : "GO==null") + (viewIdField / PhotonNetwork.MAX_VIEW_IDS == 0 ? " (scene)" : "");
}

/// <summary>Sends the transform's position and rotation with its view (written only: this client has no remote copies).</summary>
public class PhotonTransformView : MonoBehaviour
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // PUN's PhotonTransformView also reads the stream and moves the transform toward the
        // received values; in this stub a reading stream is ignored.
        if (!stream.isWriting) return;
        stream.SendNext(transform.localPosition);
        stream.SendNext(transform.localRotation);
    }
}

public static class Extensions
{
    public static PhotonView GetPhotonView(this GameObject go) => go.GetComponent<PhotonView>();
}

namespace Photon
{
    /// <summary>A MonoBehaviour with photonView and every PUN callback as a virtual method (PUN sends them by name).
    /// PUN's intermediate Photon.MonoBehaviour is left out: scripts with `using Photon; using UnityEngine;` name MonoBehaviour.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        [NonSerialized] PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = PhotonView.Get(this);
                return pvCache;
            }
        }

        /// <summary>
        /// PUN's PunBehaviour also declares callbacks this stub leaves out, such as
        /// OnReceivedRoomListUpdate and OnOwnershipRequest.
        /// </summary>
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
    }
}
