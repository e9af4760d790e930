/*
 * Drives a networked cart. On the master client it is pushed toward world back each physics step,
 * and its wheel models follow the wheel collider poses. When it first hits a player there, nearby
 * players get an explosion force by RPC, and every client runs VisualizeExplosion. That sets
 * exploded, flings and shrinks the wheels and hides the body; the master destroys the cart five
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Photon;

public class CartController : MonoBehaviour
{
    public WheelCollider[] wheelColliders;
    public Transform[] wheelModels;
    public GameObject body;

    public float explosionForce;
    public float pushForce = 50f;

    public ParticleSystem explosionParticle;


    private Rigidbody rigidbody;
    private bool exploded;

    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
        Singleton<AudioManager>.Instance.Play("CartRiding", 0.1f);
    }

    void FixedUpdate()
    {
        if (PhotonNetwork.isMasterClient && !exploded)
        {
            // ForceMode.Acceleration ignores mass, adding pushForce units per second squared.
            rigidbody.AddForce(Vector3.back * pushForce, ForceMode.Acceleration);
            for (int i = 0; i < wheelColliders.Length; i++)
            {
                Vector3 wheelPosition;
                Quaternion wheelRotation;
                wheelColliders[i].GetWorldPose(out wheelPosition, out wheelRotation);
                wheelModels[i].position = wheelPosition;
                wheelModels[i].rotation = wheelRotation;
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // The exploded check stops later contacts from setting off another blast once
        // VisualizeExplosion has run.
        if (PhotonNetwork.isMasterClient && collision.gameObject.tag == "Player" && !exploded)
        {
            AddExplosionForces();
            gameObject.GetPhotonView().RPC("VisualizeExplosion", PhotonTargets.All, new object[0]);
        }
    }

    public void AddExplosionForces()
    {
        var colliders = Physics.OverlapSphere(transform.position, 2f);
        // A player can have several colliders inside the 2-unit sphere, so this list makes each
        // object get the force RPC only once.
        var processedColliders = new List<GameObject>();

        foreach (var item in colliders)
        {
            var view = item.GetComponent<PhotonView>();
            if (item.gameObject.tag == "Player" && view != null && !processedColliders.Contains(item.gameObject))
            {
                processedColliders.Add(item.gameObject);
                view.RPC("AddExplosionForce", PhotonTargets.All, explosionForce, transform.position);
            }
        }
    }

    [PunRPC]
    public void VisualizeExplosion()
    {
        exploded = true;
        explosionParticle.Play();
        Singleton<AudioManager>.Instance.Play("ExplosionFX", 0.25f);
        foreach (var wheel in wheelModels)
        {
            wheel.SetParent(null);
            wheel.GetComponent<Rigidbody>().isKinematic = false;
            wheel.GetComponent<BoxCollider>().enabled = true;
            // The impulse grows with the wheel's distance from the cart centre, so wheels farther
            // out fly harder.
            Vector3 wheelForce = (wheel.transform.position - transform.position) * explosionForce;
            wheel.GetComponent<Rigidbody>().AddForce(wheelForce, ForceMode.Impulse);
            StartCoroutine(RemoveWheel(2f, 2f));
        }
        rigidbody.isKinematic = true;
        body.SetActive(false);
        foreach (var wheel in wheelColliders)
        {
            wheel.gameObject.SetActive(false);
        }
        StartCoroutine(PhotonDestroyAfterTime(5f));
    }

    IEnumerator PhotonDestroyAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        // The cart is a room object, so the master client removes it for everyone.
        if (PhotonNetwork.isMasterClient) PhotonNetwork.Destroy(this.gameObject);
    }

    IEnumerator RemoveWheel(float delay, float duration)
    {
        yield return new WaitForSeconds(delay);
        foreach(var wheel in wheelModels)
        {
            // Each wheel object is destroyed once its shrink to zero completes.
            wheel.DOScale(0f, duration).OnComplete(() => Destroy(wheel.gameObject));
        }
    }
}
