/*
 * Steers a launched rock. On the master client, each physics step checks the rock's height. Once
 * it is above heightThreshold, the rock becomes kinematic and is tweened horizontally over its
 * target. It waits a random 0 to 1.5 s, gets its physics back, and Freefall makes it drop straight
 * down with drag and spin. On collision, the owner spawns an explosion, plays a sound, sends an
 * explosion-force RPC to each distinct Player view in range and destroys the rock.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RockController : MonoBehaviour
{
    public float heightThreshold = 25;
    public float explosionForce = 450;
    public float explosionRadius = 3;
    public GameObject rockExplosionPS;

    private float highestY;
    new private Rigidbody rigidbody;
    private Vector3 Target;
    private bool isFreefalling;

    private void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        // Steering runs only on the master client, which is the client that spawns the rocks in
        // RockCannon.
        if (PhotonNetwork.isMasterClient)
        {
            HandleThresholdTrigger();
        }
    }

    private void HandleThresholdTrigger()
    {
        if (transform.position.y > highestY)
        {
            highestY = transform.position.y;
        }

        // The rock stays kinematic while it moves over the target, and isFreefalling is set once
        // Freefall has run, so only one move starts.
        if (transform.position.y > heightThreshold && !isFreefalling && !rigidbody.isKinematic)
        {
            MoveOverTarget(Freefall);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only the owning client reacts, so each impact makes one networked explosion and one
        // destroy.
        if (GetComponent<PhotonView>().isMine)
        {
            PhotonNetwork.Instantiate("RockExplosion", transform.position + Vector3.up, Quaternion.identity, 0);

            Singleton<AudioManager>.Instance.Play("TileDetachment", 1f);

            AddExplosionForces();

            PhotonNetwork.Destroy(gameObject);
        }   
    }

    void AddExplosionForces()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, explosionRadius);

        // A player can present several colliders in range that share one PhotonView. This list
        // makes sure each player is pushed once.
        List<PhotonView> alreadyHit = new List<PhotonView>();
        foreach (Collider hitCollider in hitColliders)
        {
            PhotonView view = hitCollider.GetComponent<PhotonView>();
            if (hitCollider.gameObject.tag == "Player" && view != null && !alreadyHit.Contains(view))
            {
                view.RPC("AddExplosionForce", PhotonTargets.All, explosionForce, transform.position);
                alreadyHit.Add(view);
            }
        }
    }

    public void SetTarget(GameObject target)
    {
        Target  = target.transform.position;
    }

    public void SetTarget(Vector3 target)
    {
        Target = target;
    }

    private void MoveOverTarget(TweenCallback OnMovementCompleted)
    {
        // Keeps the current height, so the tween moves the rock only sideways to sit above the
        // target.
        Vector3 destination = new Vector3(Target.x, transform.position.y, Target.z);

        rigidbody.isKinematic = true;

        Sequence sequence = DOTween.Sequence();
        // OutBack overshoots slightly past the destination before settling on it.
        sequence.Append(transform.DOMove(destination, 2.2f).SetEase(Ease.OutBack));
        sequence.AppendInterval(UnityEngine.Random.Range(0f, 1.5f));
        // Physics takes over again only once the move is done.
        sequence.AppendCallback(() => rigidbody.isKinematic = false);
        sequence.AppendCallback(OnMovementCompleted);
    }

    private void Freefall()
    {
        // Freezing X and Z keeps the fall on the vertical line above the target.
        rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

        rigidbody.drag = 1;

        isFreefalling = true;
        // Spins the rock about its local up axis with a random torque of 150 to 350.
        rigidbody.AddTorque(transform.up * UnityEngine.Random.Range(150f, 350f));
    }

}
