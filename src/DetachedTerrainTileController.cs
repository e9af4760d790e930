using DG.Tweening;
using UnityEngine;

/// <summary>
/// A terrain tile that TerrainManager flies in at a map's start and, in Ram Royale, drops. Its
/// pivot sits at the map's centre, so moving it to the centre puts it back in place.
/// </summary>
public class DetachedTerrainTileController : MonoBehaviour
{
    public int index;
    public bool isDetached;
    public Transform customDirection;

    /// <summary>
    /// The final move lands the tile and raises its dust.
    /// </summary>
    public void MoveTowardsCenter(float duration, Vector3 targetPos, Ease ease, bool finalMove)
    {
        var move = transform.DOMove(targetPos, duration).SetEase(ease);
        if (finalMove)
            move.OnComplete(() =>
            {
                foreach (var dust in GetComponentsInChildren<TileParticleController>())
                    dust.PlayParticles();
            });
    }

    /// <summary>
    /// The tile becomes a falling body pushed by force, and DeathTrigger dissolves it by its tag.
    /// </summary>
    [PunRPC]
    public void StartDetach(Vector3 force)
    {
        isDetached = true;
        gameObject.tag = "DetachedTerrainTile";
        var body = GetComponent<Rigidbody>();
        if (body == null)
            body = gameObject.AddComponent<Rigidbody>();
        body.isKinematic = false;
        body.AddForce(force);
    }
}
