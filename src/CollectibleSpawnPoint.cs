using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

/// <summary>
/// Spawns one random collectible at a time and only while no player stands inside, and it respawns
/// after the current one is collected.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class CollectibleSpawnPoint : PunBehaviour
{
    public bool IsOccupied;
    public bool IsInitialized;

    public float SpawnDelay = 10f;

    public List<string> AvailableCollectibles = new List<string>()
    {
        "Coin",
        "Food",
        "InvulnerableCollectible",
        "InfiniteStaminaCollectible",
        "BlindCollectible"
    };

    List<GameObject> playersInside = new List<GameObject>();

    private void Awake()
    {
        // Spawning waits for the game start event, not Awake, so nothing appears in the lobby.
        PunBehaviourSingleton<GameplayController>.Instance.gameStartEvent.AddListener(Initialize);
    }

    private void OnDestroy()
    {
        // The event outlives the map, so a destroyed point leaves it before the next game start.
        if (PunBehaviourSingleton<GameplayController>.Instance != null)
            PunBehaviourSingleton<GameplayController>.Instance.gameStartEvent.RemoveListener(Initialize);
    }

    public void Initialize()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Physics is enabled so the point falls until it touches terrain; the trigger then
            // parents it there and removes the body, so a point that has landed has none left.
            if (GetComponent<Rigidbody>() != null) GetComponent<Rigidbody>().isKinematic = false;
            StartCoroutine(Spawn());
        }
    }

    private IEnumerator Spawn()
    {
        // Loops until a spawn succeeds or the game stops running; a blocked attempt retries after
        // another SpawnDelay.
        while (PunBehaviourSingleton<GameplayController>.Instance.gameState == GameplayController.GameState.GameRunning)
        {
            if (!IsInitialized)
            {
                // The first spawn comes after a random 4 to 2*SpawnDelay seconds, 4 to 20 with the
                // default 10, so points don't fire together.
                yield return StartCoroutine(InitializeSpawning());
            }

            yield return new WaitForSeconds(SpawnDelay);
            // A player destroyed inside the trigger never exits it, so destroyed entries are dropped.
            // The round may have ended during the wait.
            playersInside.RemoveAll(player => player == null);
            if (!IsOccupied && playersInside.Count == 0 && PunBehaviourSingleton<GameplayController>.Instance.gameState == GameplayController.GameState.GameRunning)
            {
                SpawnRandomCollectible();
                break;
            }
        }
    }

    private void StartSpawner()
    {
        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(Spawn());
        }
    }

    private void SpawnRandomCollectible()
    {
        // A client that has left the room, while the map waits for the fade, has nowhere to spawn.
        if (!PhotonNetwork.inRoom) return;
        var choice = AvailableCollectibles[Random.Range(0, AvailableCollectibles.Count)];
        var go = SpawnObject(choice, transform.position, Quaternion.identity);
        // Marked occupied on all clients, each of which listens for the collectible, so that a
        // master switch neither spawns over an existing collectible nor loses its release.
        photonView.RPC("Occupy", PhotonTargets.All, go.GetPhotonView().viewID);
    }

    /// <summary>
    /// Restart spawning on masterclient while the game is running
    /// </summary>
    /// <param name="newMasterClient"></param>
    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (PunBehaviourSingleton<GameplayController>.Instance.gameState == GameplayController.GameState.GameRunning)
        {
            // Initialize checks for the master client itself, so only the new master restarts
            // spawning.
            Initialize();
        }
    }

    #region helpers

    GameObject SpawnObject(string prefabName, Vector3 position, Quaternion rotation)
    {
        return PhotonNetwork.InstantiateSceneObject(prefabName, position, rotation, 0, null);
    }

    #endregion

    #region triggers

    private void OnTriggerEnter(Collider other)
    {
        if (PunBehaviourSingleton<GameplayController>.Instance.gameState == GameplayController.GameState.GameRunning)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Terrain"))
            {
                transform.SetParent(other.gameObject.transform);
                Destroy(GetComponent<Rigidbody>());
                // Once the point sits on terrain, a larger trigger radius detects players standing
                // near it.
                GetComponent<SphereCollider>().radius = 2f;
            }
            if (other.gameObject.tag == "Player" && !playersInside.Contains(other.gameObject))
            {
                playersInside.Add(other.gameObject);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (PunBehaviourSingleton<GameplayController>.Instance.gameState == GameplayController.GameState.GameRunning)
        {
            if (other.gameObject.tag == "Player" && playersInside.Contains(other.gameObject))
            {
                playersInside.Remove(other.gameObject);
            }
        }
    }

    #endregion

    private IEnumerator InitializeSpawning()
    {
        // With SpawnDelay below 2, the upper bound falls below 4 and Random.Range still returns a
        // value between the two.
        yield return new WaitForSeconds(Random.Range(4f, 2f * SpawnDelay));

        if (playersInside.Count == 0 && PunBehaviourSingleton<GameplayController>.Instance.gameState == GameplayController.GameState.GameRunning)
            SpawnRandomCollectible();
        photonView.RPC("SetInitialized", PhotonTargets.AllViaServer);
    }

    #region RPC

    [PunRPC]
    void Occupy(int collectibleViewId)
    {
        IsOccupied = true;

        var collectible = PhotonView.Find(collectibleViewId).GetComponent<Collectible>();

        collectible.OnCollectibleCollected.AddListener(() =>
        {
            // Collecting frees the point, and Release restarts Spawn on the master client of the
            // moment; a point gone with its tile has nothing left to free.
            if (this != null && PhotonNetwork.isMasterClient) photonView.RPC("Release", PhotonTargets.AllViaServer);
        });
    }

    [PunRPC]
    void Release()
    {
        IsOccupied = false;
        if (PhotonNetwork.isMasterClient)
        {
            // Each Release starts a new Spawn coroutine on the master client.
            StartCoroutine(Spawn());
        }
    }

    [PunRPC]
    void SetInitialized()
    {
        IsInitialized = true;
    }
    #endregion
}
