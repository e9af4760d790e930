using System.Collections;
using UnityEngine;

/// <summary>
/// A prop tagged "DestroyableObject" that a dashing ram breaks (RPC "Destroy"): it disappears and,
/// through its CubeExplosion, shatters into cubes blown out with the hit's force.
/// </summary>
public class DestroyableObject : MonoBehaviour
{
    bool broken;

    [PunRPC]
    void Destroy(float force, Vector3 hitPoint)
    {
        if (broken)
            return;
        broken = true;

        foreach (var collider in GetComponentsInChildren<Collider>())
            collider.enabled = false;
        foreach (var renderer in GetComponentsInChildren<Renderer>())
            renderer.enabled = false;

        StartCoroutine(Break(force));
    }

    IEnumerator Break(float force)
    {
        var explosion = GetComponentInChildren<CubeExplosion>();
        if (explosion != null)
        {
            explosion.explosionForce = force;
            yield return StartCoroutine(explosion.Explode());
        }
        Destroy(gameObject);
    }
}
