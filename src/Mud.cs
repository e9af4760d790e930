using UnityEngine;

public class Mud : MonoBehaviour
{
    /// <summary>
    /// Only players slide; other colliders (tiles, rocks, the cart) pass through the mud.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player")
            other.GetComponent<PlayerManager>().StartSlide();
    }
    void OnTriggerExit(Collider other) {
        if (other.gameObject.tag == "Player")
            other.GetComponent<PlayerManager>().EndSlide();
    }
}
