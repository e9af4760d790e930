/*
 * Manages the arena's terrain tiles. At setup it scatters them outward, then pulls them back
 * together with a camera shake. During a running non-deathmatch round, the master client detaches
 * one tile every delayBetweenCracks seconds. Tiles are found by the "TerrainTile" tag and ordered
 * by their controller's index; the master takes them from the end of that list and broadcasts each
 * detachment by RPC. Only the master's list shrinks, so a client that becomes master reloads the
 * list and skips tiles already detached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;

public class TerrainManager : Photon.PunBehaviour
{
    /// <summary>
    /// Orders game objects nearest to the given center first.
    /// </summary>
    public class DistanceFromTerrainCenterComparer : IComparer<GameObject>
    {
        Vector3 center;

        public DistanceFromTerrainCenterComparer(Vector3 center)
        {
            this.center = center;
        }

        public int Compare(GameObject a, GameObject b)
        {
            float aDistance = Vector3.Distance(center, a.transform.position);
            float bDistance = Vector3.Distance(center, b.transform.position);

            return aDistance.CompareTo(bDistance);
        }
    }

    public uint minRemainingTiles;
    public Bounds playingFieldBounds = new Bounds(Vector3.zero, Vector3.one);
    public float delayBetweenCracks = 6.0f;
    public float detachForceMultiplier = 1000f;
    public float startingTileDistance = 50f;
    public float initialMoveTime = 1.5f;
    public float finishMoveTime = 0.1f;
    public UnityEvent onTilesMovedClose = new UnityEvent();
    public float shakeDuration = 3f;
    public List<GameObject> terrainTiles;
    public Transform winnerTransform;

    private float secondsToNextCrack;
    private List<TileParticleController> terrainParticles;

    public bool areTilesSetup
    {
        get;
        private set;
    }

    void Awake()
    {
        LoadTerrainTiles();
        secondsToNextCrack = delayBetweenCracks;
    }

    void Start()
    {
        terrainParticles = new List<TileParticleController>(GetComponentsInChildren<TileParticleController>());
    }

    void Update()
    {
        // Don't attempt to destroy terrain if we are in deathmatch mode, if we are down to the minimum remaining tiles,
        // if we are not the master client, or the game hasnt started yet
        if (terrainTiles.Count <= minRemainingTiles || PunBehaviourSingleton<GameplayController>.Instance.gameState != GameplayController.GameState.GameRunning || 
            !PhotonNetwork.isMasterClient || PunBehaviourSingleton<GameplayController>.Instance.isDeathmatch)
        {
            return;
        }

        secondsToNextCrack -= Time.deltaTime;

        // With the default 6 s delay and 3 s shake, a tile breaks away 1.5 s into its shake; the
        // next countdown begins as soon as the coroutine is launched.
        if (secondsToNextCrack <= 0 && terrainTiles.Count > 0)
        {
            StartCoroutine(StartFarthestTileDestruction());
            secondsToNextCrack = delayBetweenCracks;
        }
    }

    void OnDrawGizmosSelected()
    {
        // Draw a blue box that represents the max distance the player can move
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(playingFieldBounds.center, playingFieldBounds.size);
    }

    void LoadTerrainTiles()
    {
        terrainTiles = new List<GameObject>(GameObject.FindGameObjectsWithTag("TerrainTile"));
        terrainTiles.Sort(delegate (GameObject x, GameObject y)
        {
            // Each TerrainTile needs a DetachedTerrainTileController; the end of the list, the
            // highest index, is detached first.
            return x.GetComponent<DetachedTerrainTileController>().index.CompareTo(y.GetComponent<DetachedTerrainTileController>().index);
        });
    }

    public void MoveTilesApart()
    {
        foreach (GameObject terrainTile in terrainTiles)
        {
            // Translate works in the tile's local space by default; with startingTileDistance 50,
            // each tile moves 30 to 70 units.
            terrainTile.transform.Translate(GetDirectionVectorFromCenter(terrainTile) * startingTileDistance * Random.Range(0.6f, 1.4f));
        }
    }

    public void StartMovingTilesClose()
    {
        StartCoroutine(MoveTilesClose());
    }

    public IEnumerator MoveTilesClose()
    {
        areTilesSetup = false;

        foreach (GameObject tile in terrainTiles)
        {
            // Staggered by 0.1 s per tile, each tile eases to a point 4 units out from the manager
            // along its own direction.
            tile.GetComponent<DetachedTerrainTileController>().MoveTowardsCenter(initialMoveTime, transform.position + (GetDirectionVectorFromCenter(tile) * 4f), Ease.OutCubic, false);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(initialMoveTime);

        foreach (GameObject tile in terrainTiles)
        {
            // All tiles then close the remaining gap together over finishMoveTime.
            tile.GetComponent<DetachedTerrainTileController>().MoveTowardsCenter(finishMoveTime, transform.position, Ease.InQuad, true);
        }

        EZCameraShake.CameraShaker.Instance.ShakeOnce(4f, 4f, shakeDuration, shakeDuration);

        yield return new WaitForSeconds(0.25f);

        // With 20 tiles this is reached about 3.75 s after the start: 2 s of staggering, 1.5 s of
        // initialMoveTime and 0.25 s.
        areTilesSetup = true;
        if (onTilesMovedClose != null)
        {
            onTilesMovedClose.Invoke();
        }
    }

    private Vector3 GetDirectionVectorFromCenter(GameObject tile)
    {
        Vector3 tileCenter = tile.GetComponent<Renderer>().bounds.center;
        tileCenter = new Vector3(tileCenter.x, 0f, tileCenter.z);

        // The direction points toward customDirection when it is set, and otherwise from the
        // tile's pivot toward its render-bounds center; both use the center flattened to y = 0. If
        // the two points coincide, normalizing gives a zero vector.
        if (tile.GetComponent<DetachedTerrainTileController>().customDirection != null)
        {
            return (tile.GetComponent<DetachedTerrainTileController>().customDirection.position - tileCenter).normalized;
        }
        else
        {
            return (tileCenter - tile.transform.position).normalized;
        }
    }

    private IEnumerator StartFarthestTileDestruction()
    {
        EZCameraShake.CameraShaker.Instance.ShakeOnce(2f, 4f, shakeDuration, shakeDuration);

        yield return new WaitForSeconds(shakeDuration / 2);

        GameObject terrainTile = terrainTiles[terrainTiles.Count - 1];

        // Tiles already detached are dropped off the end until one that is still attached is
        // found.
        while (terrainTile.GetComponent<DetachedTerrainTileController>().isDetached && terrainTiles.Count > 0)
        {
            terrainTiles.RemoveAt(terrainTiles.Count - 1);
            if (terrainTiles.Count > 0)
            {
                terrainTile = terrainTiles[terrainTiles.Count - 1];
            }
        }

        Vector3 detachForce = GetDirectionVectorFromCenter(terrainTile) * detachForceMultiplier;

        terrainTile.GetPhotonView().RPC("StartDetach", PhotonTargets.All, detachForce);
        // Removed only from this master's list.
        terrainTiles.Remove(terrainTile);
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    { 
        if (PhotonNetwork.isMasterClient)
        {
            // Only the new master passes this check, so the RPC targets itself with its own
            // remaining countdown.
            photonView.RPC("ContinueDestruction", newMasterClient, secondsToNextCrack);
        }
    }

    [PunRPC]
    public void ContinueDestruction(float currentSecondsToNextCrack)
    {
        secondsToNextCrack = currentSecondsToNextCrack;
        // Reloads by tag because this client didn't prune its list while it wasn't master.
        LoadTerrainTiles();
    }
}
