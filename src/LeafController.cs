/*
 * Turns an object into a particle burst the first time it hits a terrain tile. Start makes the
 * child particle system emit from this object's own mesh with its material. Explode then hides the
 * mesh, waits out the particle lifetime and destroys the object, through Photon when it has a
 * PhotonView.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeafController : MonoBehaviour
{
    ParticleSystem explosionParticleSystem;
    bool hasCollided = false;

    void Start()
    {
        explosionParticleSystem = GetComponentInChildren<ParticleSystem>(true);

        ParticleSystem.ShapeModule shapeModule = explosionParticleSystem.shape;
        shapeModule.shapeType = ParticleSystemShapeType.Mesh;
        shapeModule.mesh = GetComponent<MeshFilter>().mesh;
        shapeModule.scale = new Vector3(0.7f, 0.7f, 0.7f);
        shapeModule.meshShapeType = ParticleSystemMeshShapeType.Triangle;
        GetComponentInChildren<ParticleSystemRenderer>(true).material = GetComponent<MeshRenderer>().sharedMaterial;
    }
    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.tag == "TerrainTile") {
            if(!hasCollided) {
                StartCoroutine(Explode());
            }
        }
    }
    IEnumerator Explode() {
        // Set before the wait, so a terrain hit during it starts no second Explode.
        hasCollided = true;
        // Only an object named Trunk waits 1.5 seconds before bursting.
        if(gameObject.name == "Trunk") yield return new WaitForSeconds(1.5f);

        explosionParticleSystem.gameObject.SetActive(true);
        explosionParticleSystem.Play();
        GetComponent<MeshRenderer>().enabled = false;
        // Waiting the constant start lifetime lets the particles play out before the object and
        // its child emitter are destroyed.
        yield return new WaitForSeconds(explosionParticleSystem.main.startLifetime.constant);

        if(gameObject.GetPhotonView() != null) {
            PhotonNetwork.Destroy(gameObject);
        } else {
            Destroy(gameObject);
        }
    }
}
