/*
 * Tracks which players stand inside this spawn point's trigger so the master client can mark it
 * occupied. Trigger callbacks keep playersInside current on every client, but only the master
 * prunes destroyed players and sets isOccupied. A client that becomes master rebuilds the list
 * from the collider bounds. When destroyed, the point removes itself from the game model's spawn
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPoint : Photon.PunBehaviour
{
    public bool isOccupied;
    public int id = 0;
    public List<GameObject> playersInside = new List<GameObject>();

    RaycastHit hit;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green; // draw green wire sphere at the center of the game object
        Gizmos.DrawWireSphere(transform.position, 0.5f);
    }

    void Update()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (!isOverTerrain())
            {
            }

            // Walks backwards so RemoveAt doesn't shift an unchecked entry into the current index.
            for (int i = playersInside.Count - 1; i >= 0; i--)
            {
                if (playersInside[i] == null)
                {
                    playersInside.RemoveAt(i);
                }
            }

            isOccupied = playersInside.Count > 0;
        }
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (PhotonNetwork.isMasterClient)
        { 
            for (int i = 0; i < PunBehaviourSingleton<GameplayController>.Instance.gameModel.playersList.Count; i++)
            {
                // Players already tracked through trigger callbacks are listed once.
                if (GetComponent<Collider>().bounds.Contains(PunBehaviourSingleton<GameplayController>.Instance.gameModel.playersList[i].transform.position)
                    && !playersInside.Contains(PunBehaviourSingleton<GameplayController>.Instance.gameModel.playersList[i].gameObject))
                {
                    playersInside.Add(PunBehaviourSingleton<GameplayController>.Instance.gameModel.playersList[i].gameObject);
                }
            }
        }
    }

    bool isOverTerrain()
    {
        if (Physics.Raycast(transform.position, Vector3.down * 10.0f, out hit))
        {
            // True when the first thing hit below belongs to a hierarchy whose root is tagged
            // Terrain or Player.
            if (hit.transform.root.gameObject.tag == "Terrain" || hit.transform.root.gameObject.tag == "Player")
            {
                return true;
            }
        }
        return false;
    }

    void OnTriggerStay(Collider other)
    {
        // Runs on every physics step while overlapping; the Contains check keeps each player
        // listed once.
        if (other.gameObject.tag == "Player" && !playersInside.Contains(other.gameObject))
        {
            playersInside.Add(other.gameObject);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // Remove does nothing if the player was never listed.
            playersInside.Remove(other.gameObject);
        }
    }

    void OnDestroy()
    {
        PunBehaviourSingleton<GameplayController>.Instance.gameModel.spawnPoints.Remove(this.gameObject);
    }
}
