/*
 * Moves this object to SantaPlace's position over five seconds with a bouncing ease.
 */
using UnityEngine;
using DG.Tweening;

public class SantaIncoming : MonoBehaviour
{
    public Transform SantaPlace;
    
    public void SantaIsComing()
    {
        transform.DOMove(SantaPlace.position, 5f).SetEase(Ease.InOutBounce);
    }
}
