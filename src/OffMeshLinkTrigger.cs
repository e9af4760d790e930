// skok ptaszka - wbudowana funkcja w unity na niestandardowy i nagly ruch
using UnityEngine;
using UnityEngine.AI;



public class OffMeshLinkTrigger : MonoBehaviour
{
    private OffMeshLink offMeshLink;

    void Start()
    {
        offMeshLink = GetComponent<OffMeshLink>();
    }

    /// <summary>
    /// Anything carrying MoveTo starts a jump toward the link end, but Jump does nothing unless the
    /// bird is heading down.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        MoveTo ai = other.GetComponent<MoveTo>();
        if (ai != null)
            StartCoroutine(ai.Jump(offMeshLink.endTransform.position));
    }
}
