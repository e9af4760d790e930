/*
 * Cannon fired by a trigger. When a Player-tagged collider enters while it can shoot, only the
 * master client fires. Firing spawns an explosion and numRocks networked rocks at the spawn point.
 * Each rock gets an upward impulse and a random terrain-tile target. An RPC to all clients then
 * runs Recharge. Recharge blocks shooting, hides the spawn point and tweens the trigger back and
 * forth over chargeTime. After that, the spawn point pops back in with an elastic scale and
 * shooting is re-enabled.
 */
using DG.Tweening;
using Photon;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RockCannon : MonoBehaviour
{
    public GameObject SpawnPoint;
    public GameObject ProjectilePrefab;
    public GameObject ExplosionPrefab;

    public float chargeTime = 10;
    public float minForceMultiplier = 35;
    public float maxForceMultiplier = 50;
    public int numRocks = 4;
    public float delayBetweenExplosions = 0.1f;
    public float ZOffsetPosition = 1;

    private bool CanShoot = true; 

    private void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.tag == "Player" && CanShoot)
        {
            // Only the master spawns the networked rocks, so each shot produces one set of rocks.
            if (PhotonNetwork.isMasterClient)
            {
                Shoot();
            }
        }
    }

    void Shoot()
    {
        StartCoroutine(ExplodeRocks());

        // PhotonTargets.All includes the sender, so CanShoot is cleared and the recharge animation
        // plays on every client.
        GetComponent<PhotonView>().RPC("Recharge", PhotonTargets.All);
    }

    [PunRPC]
    void Recharge()
    {
        Singleton<AudioManager>.Instance.Play("LeverPull", 0.4f);

        CanShoot = false;

        SpawnPoint.SetActive(false);

        ManageTriggerCharging();
    }

    void ManageTriggerCharging()
    {
        // With the default chargeTime of 10, the trigger retracts in 0.5 s and returns in 9.5 s.
        // The 1.5 s scale-in that follows makes the cannon ready about 11.5 s after Recharge.
        float retractTime = 0.5f;

        float localZposition = transform.localPosition.z;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOLocalMoveZ(localZposition - ZOffsetPosition, retractTime));
        sequence.Append(transform.DOLocalMoveZ(localZposition, chargeTime - retractTime).OnComplete(OnTriggerCharged));
    }

    void OnTriggerCharged()
    {
        ActivateRocks();
    }

    void ActivateRocks()
    {
        SpawnPoint.SetActive(true);

        SpawnPoint.transform.localScale = Vector3.zero;

        SpawnPoint.transform.DOScale(1, 1.5f).SetEase(Ease.OutElastic).OnComplete(SetReadyToShoot);
    }

    void SetReadyToShoot()
    {
        CanShoot = true;
    }

    void GetDirection(out Vector3 direction)
    {
        // The launch direction is always straight up. The sideways travel comes from the rock's
        // own steering.
        direction = Vector3.up;
    }

    Vector3 GetForce()
    {
        Vector3 direction;

        GetDirection(out direction);

        // Example: with the defaults, each rock gets a vertical impulse between 35 and 50.
        return direction * Random.Range(minForceMultiplier, maxForceMultiplier);
    }

    IEnumerator ExplodeRocks()
    {
        PhotonNetwork.Instantiate("SmallExplosion", SpawnPoint.transform.position, Quaternion.identity, 0);

        // Terrain tiles are gathered once per shot and shared by all rocks in the volley.
        List<GameObject> possibleTargets = GameObject.FindGameObjectsWithTag("TerrainTile").ToList();
        for (int i = 0; i < numRocks; i++)
        {
            GameObject projectile = PhotonNetwork.Instantiate("Rock", SpawnPoint.transform.position, Quaternion.identity, 0);
            Rigidbody projectileRB = projectile.GetComponent<Rigidbody>();
            
            Vector3 shootForce = GetForce();
            projectileRB.AddForce(shootForce, ForceMode.Impulse);

            Vector3 targetPoint = Utils.GetTarget(possibleTargets, true, 2f);
            projectile.GetComponent<RockController>().SetTarget(targetPoint);

            // With the defaults, four rocks leave 0.1 s apart.
            yield return new WaitForSeconds(delayBetweenExplosions);
        }  
    }   
}
