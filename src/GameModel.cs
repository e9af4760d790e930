/*
 * Keeps a dictionary by view id and a list of the same PlayerManagers in step. AddPlayer adds to
 * both only for an unseen id, and RemovePlayer removes from both only for a known id.
 * alivePlayers, spawnPoints and the prefabs are stored here for other scripts.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match's players, by PhotonView id and as a list, with the map's spawn points.
/// </summary>
public class GameModel : MonoBehaviour
{
    public GameObject playerPrefab;
    public GameObject botPrefab;
    public int maxPlayerCount = 4;
    public int alivePlayers;
    public List<GameObject> spawnPoints = new List<GameObject>();
    public Dictionary<int, PlayerManager> players = new Dictionary<int, PlayerManager>();
    public List<PlayerManager> playersList = new List<PlayerManager>();

    public void AddPlayer(int viewId, PlayerManager player)
    {
        // A repeated view id is ignored, so this method never lists a player twice.
        if (players.ContainsKey(viewId))
            return;
        players.Add(viewId, player);
        playersList.Add(player);
    }

    public void RemovePlayer(int viewId)
    {
        PlayerManager player;
        if (players.TryGetValue(viewId, out player))
        {
            players.Remove(viewId);
            playersList.Remove(player);
        }
    }
}
