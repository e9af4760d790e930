/*
 * Keeps one instance of every ram prefab under the player, with footprint objects on four leg
 * bones, and shows only the one at currentMeshIndex. The owner asks the master client for a model;
 * the master picks the next index no player holds and replies to the owner alone. The owner
 * applies that index and broadcasts it to the other clients. Newcomers receive the current index
 * directly, and requests are resent until a reply arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerModelController : Photon.PunBehaviour
{
    public List<GameObject> ramPrefabs;
    public GameObject footprintCreatorPrefab;
    public int currentMeshIndex { get; private set; }
    private List<GameObject> ramObjects;
    private bool gotResponseFromMaster = false;

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // This has no isMine check, so every client's copy sends it and a newcomer may get the
        // same index several times; each copy is applied.
        photonView.RPC("PropagateCurrentModel", newPlayer, currentMeshIndex);
    }

    private void Awake()
    {
        currentMeshIndex = 0;
        ramObjects = new List<GameObject>();
        for (int i = 0; i < ramPrefabs.Count; i++)
        {
            ramObjects.Add(Instantiate(ramPrefabs[i], transform));
            AddFootprintsColliders(ramObjects[i]);
            ramObjects[i].SetActive(false);
        }
        // Awake shows model 0 before any index is chosen, so ramPrefabs must not be empty.
        ramObjects[0].SetActive(true);
        GetComponent<CommandPattern.DashCommandReceiver>().targetAnimator = ramObjects[currentMeshIndex].GetComponent<Animator>();
    }

    private void Start()
    {
        if (this.gameObject.GetPhotonView().isMine)
        {
            // Only the owner requests a model; the other clients wait for the broadcast that
            // follows.
            ChangeModelToNext();
        }
    }

    private void AddFootprintsColliders(GameObject model)
    {
        Instantiate(footprintCreatorPrefab, FindChild(model.transform, "legBackBottom.L_end"));
        Instantiate(footprintCreatorPrefab, FindChild(model.transform, "legBackBottom.R_end"));
        Instantiate(footprintCreatorPrefab, FindChild(model.transform, "legFrontBottom.L_end"));
        Instantiate(footprintCreatorPrefab, FindChild(model.transform, "legFrontBottom.R_end"));
    }

    /// <summary>
    /// Depth-first search that returns the first transform with the name, or null when no
    /// descendant has it.
    /// </summary>
    private Transform FindChild(Transform parent, string childName)
    {
        foreach (Transform child in parent)
        {
            if (child.name == childName)
            {
                return child;
            }
            var found = FindChild(child, childName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private int GetNextModelIndex(int currentIndex)
    {
        // Wraps around; with 4 models, 3 gives 0.
        return currentIndex == ramObjects.Count - 1 ? 0 : currentIndex + 1;
    }

    private int GetPreviousModelIndex(int currentIndex)
    {
        // Wraps around the other way; with 4 models, 0 gives 3.
        return currentIndex == 0 ? ramObjects.Count - 1 : currentIndex - 1;
    }

    public void ChangeModelToNext()
    {
        Debug.Log("changingToNext");
        gotResponseFromMaster = false;
        // The viewID lets the master find the requesting player in its own player table.
        gameObject.GetPhotonView().RPC("ControlChangeModel", PhotonTargets.MasterClient, gameObject.GetPhotonView().viewID, false);
        StartCoroutine(HandleLackOfResponseFromMaster(false));
    }

    public void ChangeModelToPrevious()
    {
        gotResponseFromMaster = false;
        gameObject.GetPhotonView().RPC("ControlChangeModel", PhotonTargets.MasterClient, gameObject.GetPhotonView().viewID, true);
        StartCoroutine(HandleLackOfResponseFromMaster(true));
    }

    IEnumerator HandleLackOfResponseFromMaster(bool wantPrevious)
    {
        // The request is resent every 0.1 s until a reply sets gotResponseFromMaster. The flag
        // stays set, so late replies to the resent requests are ignored until the next request.
        yield return new WaitForSeconds(0.1f);
        while (!gotResponseFromMaster)
        {
            Debug.Log("waiting");
            this.gameObject.GetPhotonView().RPC("ControlChangeModel", PhotonTargets.MasterClient, gameObject.GetPhotonView().viewID, wantPrevious);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Runs on the master client; requests for view IDs missing from the player table are dropped
    /// without a reply, so the requester keeps retrying.
    /// </summary>
    [PunRPC]
    public void ControlChangeModel(int playerViewId, bool wantPrevious)
    {
        Debug.Log("received control change");
        if (GameplayController.Instance.gameModel.players.ContainsKey(playerViewId))
        {
            var index = GameplayController.Instance.gameModel.players[playerViewId].GetComponent<PlayerModelController>().currentMeshIndex;

            // The index always moves at least one step, and it skips every index any player holds,
            // the requester's own included; with every model taken it comes back to the requester's.
            var startIndex = index;
            do
            {
                // Example with 4 models: the requester on 1 and another player on 2 asking for
                // next tries 2, which is taken, then 3, which is free, so the result is 3.
                index = wantPrevious ? GetPreviousModelIndex(index) : GetNextModelIndex(index);
            }
            while (!CheckIfMeshIsAvailable(index) && index != startIndex);
            Debug.Log(index);
            // The reply goes only to the requesting player's owner, who then shares the result
            // with everyone.
            GameplayController.Instance.gameModel.players[playerViewId].gameObject.GetPhotonView().RPC("ChangeModelToIndexLocal", GameplayController.Instance.gameModel.players[playerViewId].gameObject.GetPhotonView().owner, index);
        }
    }

    [PunRPC]
    public void ChangeModelToIndexLocal(int index)
    {
        // Retries can bring several replies, so only the first is applied until the next request
        // clears the flag.
        if (!gotResponseFromMaster && IsValidMeshIndex(index))
        {
            Debug.Log("gotresponse = true");
            gotResponseFromMaster = true;
            ChangeModelToIndex(index);
            // The owner has already applied the index locally, so only the others need the
            // broadcast.
            this.gameObject.GetPhotonView().RPC("ChangeModelToIndex", PhotonTargets.Others, index);
        }
    }

    [PunRPC]
    public void ChangeModelToIndex(int index)
    {
        if (!IsValidMeshIndex(index))
        {
            return;
        }
        // Hides only the old model; the new one is shown by ChangeModel.
        ramObjects[currentMeshIndex].SetActive(false);
        currentMeshIndex = index;
        ChangeModel(false);
    }

    private void ChangeModel(bool disableAll)
    {
        Debug.Log("Changing model " + disableAll);
        if (disableAll)
        {
            foreach (var ramObject in ramObjects)
            {
                ramObject.SetActive(false);
            }
        }
        SetVisibility(true);
    }

    /// <summary>
    /// A model is free only when no player in the list holds its index. An empty list makes every
    /// index free.
    /// </summary>
    private bool CheckIfMeshIsAvailable(int meshIndex)
    {
        bool isAvailable = true;

        foreach (PlayerManager player in GameplayController.Instance.gameModel.playersList)
        {
            isAvailable &= player.GetComponent<PlayerModelController>().currentMeshIndex != meshIndex;
        }
        return isAvailable;
    }

    [PunRPC]
    private void PropagateCurrentModel(int currentMeshIndex)
    {
        // ramObjects is still null if this arrives before Awake, and out-of-range indexes are
        // ignored.
        if (!IsValidMeshIndex(currentMeshIndex))
        {
            return;
        }
        this.currentMeshIndex = currentMeshIndex;
        // Hides every model, not just the one at the old index, so model 0 from Awake or any other
        // shown model cannot stay visible.
        ChangeModel(true);
    }

    private bool IsValidMeshIndex(int index)
    {
        return ramObjects != null && index >= 0 && index < ramObjects.Count;
    }

    /// <summary>
    /// Also re-targets the dash animator, so dashing animates whichever model is current.
    /// </summary>
    public void SetVisibility(bool isVisible)
    {
        ramObjects[currentMeshIndex].SetActive(isVisible);
        ramObjects[currentMeshIndex].GetComponent<Animator>().ResetTrigger("running");
        GetComponent<CommandPattern.DashCommandReceiver>().targetAnimator = ramObjects[currentMeshIndex].GetComponent<Animator>();
    }
}
