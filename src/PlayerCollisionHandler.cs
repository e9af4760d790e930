/*
 * Resolves ram collisions between players over Photon. The client that owns a player and detects
 * the trigger sends CollisionMessage to both players' views. Each owner then runs ApplyBounce: the
 * detecting side spawns the hit effect and sound, a head-on hit may start bullet time, and the
 * player is knocked back by a force based on the other player's dash and invulnerable states.
 * recentlyCollidedPlayers blocks repeat bounces against the same player for
 * samePlayerCollisionDelay seconds, and LastPlayerContact keeps the other player for
 * lastPlayerContactPeriod seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

public class PlayerCollisionHandler : MonoBehaviour
{
    public List<int> recentlyCollidedPlayers;
    PlayerManager lastPlayerContact;
    public float dashBounceForce = 28f;
    public float idleBounceForce = 15f;
    GameObject hitParticleSystem;
    public float invulnerableForceMultiplier = 1.3f;

    public float maxAngleOfCollision = 90f;
    public float bulletTimeMaxCollisionAngle = 15f;

    PlayerManager playerManager;
    PhotonView photonView;
    PhotonTransformView photonTransformView;
    Rigidbody rigidbody;
    Coroutine lastCollisionContactCoroutine;
    public bool ricochetedContact;
    public bool shitContact;
    public bool hidingContact;
    public float samePlayerCollisionDelay=0.4f;
    public float lastPlayerContactPeriod=6;
    /// <summary>
    /// Infinity until the first contact, so HasRecentlyCollided starts false.
    /// </summary>
    float timeSinceLastContact = Mathf.Infinity;
    // The handler whose coroutine runs the current bullet time.
    static PlayerCollisionHandler bulletTimeRunner;
    /// <summary>
    /// Setting the property restarts the countdown that clears the contact; writing the field
    /// directly, as ControlAdditionalParameters does, starts no timer.
    /// </summary>
    public PlayerManager LastPlayerContact{
        get{
            return lastPlayerContact;
        }
        set{
            lastPlayerContact=value;
            if(lastCollisionContactCoroutine!=null){
                StopCoroutine(lastCollisionContactCoroutine);
            }
            lastCollisionContactCoroutine=StartCoroutine(SetLastCollisionTimer());
        }
    }

    void Start() {
        playerManager = GetComponent<PlayerManager>();
        photonView = GetComponent<PhotonView>();
        photonTransformView = GetComponent<PhotonTransformView>();
        rigidbody = GetComponent<Rigidbody>();
        recentlyCollidedPlayers = new List<int>();

        hitParticleSystem = PlayerManager.LocalPlayerManagerInstance.HitParticleSystem;
    }
    void OnDestroy() {
        // The coroutine stops with the ram, e.g. on a leave, before it puts the time scale back.
        if(bulletTimeRunner == this && BulletTime.isRunning) {
            BulletTime.End();
        }
    }
    void OnTriggerEnter(Collider other) {
        // Only the owning client reacts, and not while this player is in water.
        if(photonView.isMine && other.tag == "Player" && !playerManager.dashCommandReceiver.IsInWater) {
            int opponentViewId = other.gameObject.GetPhotonView().viewID;
            // The bool marks which side detected the hit, so only that side spawns effects.
            photonView.RPC("CollisionMessage", PhotonTargets.AllViaServer, photonView.viewID, opponentViewId, true);
            other.gameObject.GetPhotonView().RPC("CollisionMessage", PhotonTargets.AllViaServer, opponentViewId, photonView.viewID, false);
        }
    }
    [PunRPC]
    void CollisionMessage(int targetViewId, int collidingPlayerViewId, bool originalHit) {
        // Every client receives the RPC, but only the owner moves this rigidbody.
        if(photonView.isMine) {
            ApplyBounce(collidingPlayerViewId, originalHit);
        }
    }
    void ApplyBounce(int collidingPlayerViewId, bool originalHit) {
        // A player bounced off within samePlayerCollisionDelay is ignored, so repeated trigger
        // events give one bounce.
        if(!recentlyCollidedPlayers.Contains(collidingPlayerViewId)) {
            PlayerManager collidingPlayer = GameplayController.Instance.gameModel.players[collidingPlayerViewId];

            Vector3 bounceDirection = CalculateBounceDirection(collidingPlayer.gameObject);

            if(originalHit){
                PhotonNetwork.Instantiate("RamHitParticleSystem", (transform.position+collidingPlayer.transform.position)/2, Quaternion.LookRotation(collidingPlayer.transform.position - transform.position), 0);
                photonView.RPC("PlaySound", PhotonTargets.AllViaServer, "PvpHit", 1f, transform.name, false);
            }

            // Angle between the other player's facing and the line from it to this player; near 0
            // means it rammed head-on.
            float angle = Vector3.Angle((transform.position - collidingPlayer.transform.position), collidingPlayer.transform.forward);
            // Bullet time starts only if none is running, and this handler becomes its runner so
            // OnDestroy can end it.
            if (angle < bulletTimeMaxCollisionAngle && !BulletTime.isRunning)
            {
                bulletTimeRunner = this;
                StartCoroutine(BulletTime.BulletTimeCR());
            }
            if (angle < maxAngleOfCollision)
            {
                bool collisionEnemyDashing = collidingPlayer.dashCommandReceiver.isDashing;
                bool collisionEnemyInvulnerable = collidingPlayer.powerUpManager.ActivePowerUp is InvulnerablePowerUp;
                Vector3 bounceForce = CalculateBounceForce(bounceDirection, collisionEnemyDashing, collisionEnemyInvulnerable);
                // A zero force, from this player being invulnerable against a vulnerable one,
                // skips the knockback and its dash lock.
                if(bounceForce != Vector3.zero) {
                    StartCoroutine(ApplyBounceForce(bounceForce));
                }

                HandleMapPvpCollisionMechanics();
            }


            recentlyCollidedPlayers.Add(collidingPlayerViewId);
            LastPlayerContact=collidingPlayer;
            // Every entry waits the same delay, so the one at index 0 is the oldest when it is
            // removed.
            StartCoroutine(ManageCollisionHistory(Time.time + samePlayerCollisionDelay));
        }
    }
    void ControlAdditionalParameters(PlayerManager collidingPlayer) {
        var collidingPlayerCollisionHandler = collidingPlayer.playerCollisionHandler;
        if(collidingPlayer.isDashLocked) {
            // When the other player is dash-locked, this player takes on that player's last
            // contact and marks it ricocheted.
            lastPlayerContact = collidingPlayerCollisionHandler.lastPlayerContact;
            ricochetedContact = true;
        } else {
            lastPlayerContact = collidingPlayer;
            ricochetedContact = false;
        }
        if(lastPlayerContact != null) {
            hidingContact = collidingPlayer.InBush;
            shitContact = collidingPlayer.isSliding && SceneController.Instance.activeScene==SceneController.GameScenes.DesertMap;
        }
    }
    Vector3 CalculateBounceDirection(GameObject otherPlayer) {
        //case bounce based on behaviour contacting
        Vector3 incomingVec = Vector3.Normalize(transform.position - otherPlayer.transform.position);
        // Reflecting -incomingVec about incomingVec gives incomingVec itself, so the bounce points
        // straight away from the other player.
        return Vector3.Reflect(-incomingVec, incomingVec).normalized;
    }
    Vector3 CalculateBounceForce(Vector3 bounceDirection, bool enemyDashing, bool enemyInvulnerable) {
        Vector3 bounceForce = bounceDirection;
        // E.g. a dashing enemy gives direction × 28 and an idle one × 15.
        if(enemyDashing) {
            bounceForce *= dashBounceForce;
        } else {
            bounceForce *= idleBounceForce;
        }
        // Invulnerability cancels the knockback unless the enemy is invulnerable too; then × 1.3
        // applies, e.g. 36.4 against a dashing one.
        if(playerManager.powerUpManager.ActivePowerUp is InvulnerablePowerUp && !enemyInvulnerable) {
            bounceForce *= 0f;
        } else if(enemyInvulnerable) {
            bounceForce *= invulnerableForceMultiplier;
        }
        return bounceForce;
    }
    IEnumerator ApplyBounceForce(Vector3 force) {
        playerManager.StopAndLerpMovementBack(1f);
        playerManager.DashLock(1.25f);
        rigidbody.velocity=Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        if(!playerManager.isBot) EZCameraShake.CameraShaker.Instance.ShakeOnce(3.5f, 4f, 0.2f, 0.35f);
        
        // Adds lift equal to half the horizontal magnitudes; e.g. (10, 0, 0) becomes (10, 5, 0).
        force +=new Vector3(0,(Mathf.Abs(force.x)+Mathf.Abs(force.z))/2,0);
        int times = 5;
        // The velocity change is spread over five physics steps, a fifth each.
        for(int i = times; i > 0; i--) {
            rigidbody.AddForce(force/times, ForceMode.VelocityChange);
            yield return new WaitForFixedUpdate();
        }
    }
    IEnumerator ManageCollisionHistory(float removeTime) {
        while(Time.time<removeTime)
            yield return null;
        recentlyCollidedPlayers.RemoveAt(0);
    }
    IEnumerator SetLastCollisionTimer() {
        timeSinceLastContact = 0;
        // Restarting through LastPlayerContact resets this count to zero.
        while(timeSinceLastContact<lastPlayerContactPeriod) {
            timeSinceLastContact += Time.deltaTime;
            yield return null;
        }
        lastPlayerContact = null;
    }
    void HandleMapPvpCollisionMechanics() {
    }
    public bool HasRecentlyCollided() {
        // True within one second of the last contact set through LastPlayerContact.
        return timeSinceLastContact < 1;
    }
}
