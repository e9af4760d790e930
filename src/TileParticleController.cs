/*
 * Sizes the particle system's first burst from its shape radius at startup and finds the nearest
 * ancestor carrying a Rigidbody, then plays the particles on request.
 */
using UnityEngine;

public class TileParticleController : MonoBehaviour
{
    private ParticleSystem particleSystem;
    private GameObject parentTile;
    public int emissionOnRadiusOne = 30;
    void Start()
    {
        particleSystem = GetComponent<ParticleSystem>();
        parentTile = GetParentTile(transform);
        var emission = particleSystem.emission;
        // With the default 30 and a radius of 0.5, the burst emits 15 particles at time zero.
        emission.SetBurst(0, new ParticleSystem.Burst(0f, Mathf.RoundToInt(emissionOnRadiusOne * particleSystem.shape.radius)));
    }
    public void PlayParticles()
    {
        particleSystem.Play();
    }
    /// <summary>
    /// Checks the given transform first, then each parent in turn.
    /// </summary>
    private GameObject GetParentTile(Transform transform)
    {
        if (transform.GetComponent<Rigidbody>() != null)
        {
            return transform.gameObject;
        }
        return GetParentTile(transform.parent);
    }
}
