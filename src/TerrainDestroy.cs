/*
 * Detaches fractured chunks of this terrain one at a time, farthest from centerPoint first, until
 * MinNumTilesRemaining are left. The master client runs the timer and broadcasts each detachment.
 * Every client, including the master, then removes the front chunk from its own sorted list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TerrainDestroy : MonoBehaviour
{
    public Transform centerPoint;
    public float DetachTime = 5f;
    public int MinNumTilesRemaining = 4;
    List<FracturedChunk> TerrainTiles;

    void Awake()
    {
        TerrainTiles = transform.GetComponentsInChildren<FracturedChunk>().ToList();  
    }

    void Start()
    {
        TerrainTiles = TerrainTiles.OrderByDescending(o => Vector3.Distance(o.transform.position, centerPoint.position)).ToList();
    }

    IEnumerator DetachTile()
    {
        while (true)
        {
            // With 10 chunks and the default 4, six detachments happen, one every DetachTime
            // seconds.
            if (TerrainTiles.Count <= MinNumTilesRemaining)
            {
                yield break;
            }

            yield return new WaitForSeconds(DetachTime);

            transform.GetComponent<PhotonView>().RPC("PropagateTileDetachment", PhotonTargets.All);
        }
    }

    public void BeginDetachment()
    {
        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(DetachTile());
        }
    }

    public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        BeginDetachment();
    }

    [PunRPC]
    void PropagateTileDetachment()
    {
        TerrainTiles[0].DetachFromObject(true);
        TerrainTiles[0].transform.gameObject.tag = "DetachedTerrainTile";

        TerrainTiles.RemoveAt(0);
    }
}
