using UnityEngine;

public class Mud : MonoBehaviour
{
    /// <summary>
    /// Every collider that enters needs a PlayerManager, otherwise GetComponent returns null and
    /// this throws.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        other.GetComponent<PlayerManager>().StartSlide();
    }
    void OnTriggerExit(Collider other) {
        other.GetComponent<PlayerManager>().EndSlide();
    }
}
