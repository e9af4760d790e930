/*
 * A networked dropping: any Player-tagged object it hits starts sliding, and the dropping then
 * removes itself across the network.
 */
using UnityEngine;

public class BirdPoo : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            var playerManager = collision.gameObject.GetComponent<PlayerManager>();
            playerManager.Slide();
            PhotonNetwork.Destroy(this.gameObject);
        }
    }
}
