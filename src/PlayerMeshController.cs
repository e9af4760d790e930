/*
 * Loads one ram model from ramPrefabs under the player object and keeps every client showing the
 * same one. The owning client broadcasts its chosen index on start and resends it to each player
 * who joins. LoadModel replaces any old model and points the dash animator at the new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerMeshController : Photon.PunBehaviour
{
    public List<GameObject> ramPrefabs;
    public GameObject ramObject;

    void Start()
    {
        if (this.gameObject.GetPhotonView().isMine)
        {
            this.gameObject.GetPhotonView().RPC("LoadModel", PhotonTargets.All, Singleton<GameController>.Instance.currentRamIndex);
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (this.gameObject.GetPhotonView().isMine)
        {
            // Only the newcomer gets this, because the others already received Start's broadcast.
            photonView.RPC("LoadModel", newPlayer, Singleton<GameController>.Instance.currentRamIndex);
        }
    }

    [PunRPC]
    private void LoadModel(int index)
    {
        if (ramObject != null)
        {
            Destroy(ramObject);
        }
        // index must lie within ramPrefabs.
        ramObject = Instantiate(ramPrefabs[index], transform);
        SetVisibility(true);
    }

    public void SetVisibility(bool isVisible)
    {
        if (ramObject != null)
        {
            ramObject.SetActive(isVisible);
            // Clears any pending running trigger on this model's animator before dashing starts
            // driving it.
            ramObject.GetComponent<Animator>().ResetTrigger("running");
            GetComponent<CommandPattern.DashCommandReceiver>().targetAnimator = ramObject.GetComponent<Animator>();
        }
    }
}
