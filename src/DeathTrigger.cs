/*
 * Handles whatever falls into a kill zone, except while the game is in the lobby or the terrain is
 * moving close. A living player is killed, but only by the client that owns it, so each death is
 * reported once. Detached terrain tiles dissolve and attached tiles are left alone. Any other
 * object is network-destroyed by the master client when it has a view.
 */
using UnityEngine;

public class DeathTrigger : MonoBehaviour
{
    public Material DissolveMat;

    void OnTriggerEnter(Collider other)
    {
        if (PunBehaviourSingleton<GameplayController>.Instance.gameState == GameplayController.GameState.InLobby || PunBehaviourSingleton<GameplayController>.Instance.gameState == GameplayController.GameState.TerrainMovingClose)
        {
            return;
        }
        if (other.gameObject.tag == "Player")
        {
            PlayerManager player = other.GetComponent<PlayerManager>();
            if (player.photonView.isMine && player.playerState != PlayerManager.PlayerState.isDead)
            {
                player.Kill();
            }
        }
        else if(other.gameObject.tag == "DetachedTerrainTile")
        {
            DissolveObject(other.gameObject);
        }
        else if (other.gameObject.tag != "TerrainTile")
        {
            // don't destroy terrain
            if (other.gameObject.GetPhotonView() != null && PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.Destroy(other.gameObject);
            }
            else
            {
                // Without a view, or on a client that is not master, only the entered collider
                // component is removed, not its object.
                Destroy(other);
            }
        }
    }


    private void DissolveObject(GameObject Object)
    {
        var meshRenderers = Object.GetComponentsInChildren<MeshRenderer>();
        foreach (var meshRenderer in meshRenderers)
        {
            // Each mesh gets its own DissolveObject carrying the dissolve material.
            var dissolveObject = meshRenderer.gameObject.AddComponent<DissolveObject>();
            dissolveObject.MaterialToSwitch = DissolveMat;
            dissolveObject.meshRenderer = meshRenderer;
        }
    }
}
