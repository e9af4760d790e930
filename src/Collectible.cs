/*
 * Base class for networked pickups; each subclass supplies its own Payload. On Awake an instance
 * plays a grow-in tween, runs Initialize, joins the static Collectibles list and, on the master
 * client, starts its lifetime countdown. When a player enters the trigger, the master client
 * delivers the payload and broadcasts CollectibleCollected. That shrink tween then calls Clean,
 * which raises OnCollectibleCollected everywhere and destroys the object. CanBeCollected is
 * streamed from the view's owner to the other clients and keeps a second pickup or a second Kill
 * from running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Photon;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(PhotonView))]
public abstract class Collectible : PunBehaviour
{
    #region events

    public UnityEvent OnCollectibleCollected = new UnityEvent();

    #endregion

    public float LifeTime = 15f;

    [SerializeField] private bool CanBeCollected = true;

    /// <summary>
    /// Shared by every instance. Entries are added in Awake and removed in CleanUp or OnDestroy,
    /// whichever runs first.
    /// </summary>
    public static List<Collectible> Collectibles = new List<Collectible>();

    protected abstract void Payload(int playerViewId);

    #region photon behaviour

    protected virtual void Awake()
    {
        SpawningAnimation();
        Initialize();
        Collectibles.Add(this);

        // Only the master client times the lifetime. If another client becomes master,
        // OnMasterClientSwitched starts a countdown there.
        if (PhotonNetwork.isMasterClient) StartCoroutine(LifeCycle());
    }

    protected virtual void Initialize()
    {
    }

    private void OnEnable()
    {
        PunBehaviourSingleton<GameplayController>.Instance.gameEndedEvent.AddListener(PhotonDestroy);
    }

    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
        // A collectible destroyed at the game's end never runs CleanUp, so it leaves the list here.
        Collectibles.Remove(this);
    }

    private void PhotonDestroy()
    {
        // The shrink plays on every client that hears the game-end event, but only the master
        // client destroys the networked object once the two-second tween completes.
        transform.DOScale(0, 2.0f).SetEase(Ease.OutElastic).OnComplete(() =>
        {
            if (PhotonNetwork.isMasterClient)
            {
                CanBeCollected = false;
                PhotonNetwork.Destroy(gameObject);
            }
        });
    }

    protected void OnTriggerEnter(Collider collision)
    {
        // Only the master client decides pickups. Clearing CanBeCollected before anything else
        // keeps a second overlapping player from collecting the same item.
        if (PhotonNetwork.isMasterClient && collision.gameObject.tag == "Player" && CanBeCollected)
        {
            CanBeCollected = false;
            var player = collision.gameObject.GetComponent<PlayerManager>();
            ReleasePayload(player);
            photonView.RPC("CollectibleCollected", PhotonTargets.AllViaServer);
        }
    }
    public void ReleasePayload(PlayerManager player)
    {
        // A bot has no remote owner to message, so its payload runs right here on the master
        // client.
        if (player.isBot)
        {
            Payload(player.photonView.viewID);
            return;
        }

        PhotonView photonView = player.GetComponent<PhotonView>();
        // For a human player the payload runs, through SendPayload, on the client that owns that
        // player's view.
        this.photonView.RPC("SendPayload", photonView.owner, player.photonView.viewID);
    }


    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // The owner writes the flag on each serialize tick and the other clients overwrite
            // theirs with it.
            stream.SendNext(CanBeCollected);
        }
        else
        {
            CanBeCollected = (bool)stream.ReceiveNext();
        }
    }

    protected void Clean()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Sent by the master client alone, so CleanUp runs once on each client. Buffered, so
            // clients joining later also run CleanUp and drop this entry from the static list.
            GetComponent<PhotonView>().RPC("CleanUp", PhotonTargets.AllBuffered);
            StopAllCoroutines();
            PhotonNetwork.Destroy(gameObject);
        }
    }

    [PunRPC]
    protected void CleanUp()
    {
        OnCollectibleCollected?.Invoke();
        if (Collectibles.Contains(this)) Collectibles.Remove(this);
    }

    [PunRPC]
    protected void SendPayload(int playerViewId)
    {
        Payload(playerViewId);
    }

    [PunRPC]
    public void SetParent(Transform parent)
    {
        transform.SetParent(parent);
    }

    #endregion

    #region animations

    protected virtual void SpawningAnimation()
    {
        transform.DOScale(0, 2.0f).From().SetEase(Ease.OutElastic);
    }


    protected virtual Tweener CollectedAnimation()
    {
        return transform.DOScale(0, 1.0f).SetEase(Ease.InOutSine);
    }

    [PunRPC]
    protected void CollectibleCollected()
    {
        // Clean destroys only on the master client, so on the other clients this just plays the
        // tween.
        CollectedAnimation().OnComplete(Clean);
    }

    #endregion

    private IEnumerator LifeCycle()
    {
        yield return new WaitForSeconds(LifeTime);
        Kill();
    }

    /// <summary>
    /// Start LifeCycle coroutine on masterclient
    /// </summary>
    /// <param name="newMasterClient"></param>
    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (PhotonNetwork.isMasterClient)
        {
            // The new master client starts a full LifeTime wait from zero rather than resuming the
            // old countdown.
            StartCoroutine(LifeCycle());
        }
    }

    public void Kill()
    {
        // A collectible already picked up runs its collected animation once only.
        if (!CanBeCollected) return;
        CanBeCollected = false;
        photonView.RPC("CollectibleCollected", PhotonTargets.AllViaServer);
    }
}
