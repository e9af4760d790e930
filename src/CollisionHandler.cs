/*
 * Gives a player knockback and impact effects when it touches obstacles, but only on the client
 * that owns the player or for a bot. OnCollisionStay sorts contacts by tag: destroyable props
 * break under a dash, trees shake, and other obstacles or sunken terrain push the player back.
 * Every handled branch shares one 0.2-second cooldown and broadcasts a sound through the local
 * player's view. HandleBounce builds a horizontal push away from the contact point.
 * ApplyFullBounce clears the body's motion, applies that push as an impulse and locks dashing
 * briefly.
 */
using CommandPattern;
using System.Collections;
using UnityEngine;

public class CollisionHandler : MonoBehaviour
{

	#region public fields
	public float fullBounceForce = 1200f;
	#endregion
	#region private fields
	private PhotonView photonView;
	private Rigidbody rigidbody;
	private DashCommandReceiver dashCommandReceiver;
	private float lastObjectCollisionTime;
	private GameObject HitParticleSystem;
	#endregion
	// Use this for initialization
	void Start()
	{
		photonView = GetComponent<PhotonView>();
		rigidbody = GetComponent<Rigidbody>();
		dashCommandReceiver = GetComponent<DashCommandReceiver>();
		// The particle prefab comes from the local player's manager, which must already exist when
		// Start runs.
		HitParticleSystem = PlayerManager.LocalPlayerManagerInstance.HitParticleSystem;
	}

	private void OnCollisionStay(Collision collision)
	{
		if (photonView.isMine || GetComponent<PlayerManager>().isBot)
		{
			if (PunBehaviourSingleton<GameplayController>.Instance.gameState == GameplayController.GameState.GameRunning)
			{
				// OnCollisionStay fires on every physics step while contact lasts, and the one
				// shared timestamp lets any handled hit block all handled hits for 0.2 seconds.
				if (collision.gameObject.tag == "DestroyableObject" && Time.time - lastObjectCollisionTime > 0.2f)
				{
					lastObjectCollisionTime = Time.time;
					HandleDestroyableObjectCollision(collision);
					PlayerManager.LocalPlayerManagerInstance.photonView.RPC("PlaySound", PhotonTargets.All, "RamHit", 0.1f,gameObject.transform.name,false);
				}
				else if (collision.gameObject.tag == "Tree" && Time.time - lastObjectCollisionTime > 0.2f)
				{
					lastObjectCollisionTime = Time.time;
					HandleTreeCollision(collision);
					PlayerManager.LocalPlayerManagerInstance.photonView.RPC("PlaySound", PhotonTargets.All, "TreeHit", 0.15f, gameObject.transform.name, false);
				}
				else if (collision.gameObject.tag == "NonMovableObject" && Time.time - lastObjectCollisionTime > 0.2f)
				{
					lastObjectCollisionTime = Time.time;
					HandleNonMovableObjectCollision(collision);
					PlayerManager.LocalPlayerManagerInstance.photonView.RPC("PlaySound", PhotonTargets.All, "RamHit", 0.1f, gameObject.transform.name, false);
				}
				else if (collision.gameObject.tag == "TerrainTile" || collision.gameObject.tag == "Terrain")
				{
					// Terrain counts as an obstacle only once the player has sunk below y = -0.3.
					// One named mesh never counts.
					if (transform.position.y < -0.3f && Time.time - lastObjectCollisionTime > 0.2f && collision.gameObject.name != "SM_en_desertIsland_part14")
					{
						lastObjectCollisionTime = Time.time;
						HandleNonMovableObjectCollision(collision);
						PlayerManager.LocalPlayerManagerInstance.photonView.RPC("PlaySound", PhotonTargets.All, "RamHit", 0.1f, gameObject.transform.name, false);
					}
				}
			}
		}
	}

	void HandleDestroyableObjectCollision(Collision collision)
	{
		// The player's own dash lock also counts as dashing, so a prop hit straight after a
		// bounce still breaks.
		if (dashCommandReceiver.isDashing || GetComponent<PlayerManager>().isDashLocked)
		{
			Instantiate(HitParticleSystem, collision.contacts[0].point, transform.rotation);
			var dest = collision.gameObject.GetPhotonView();
			// When the hit collider has no PhotonView, its parent's view receives the Destroy RPC
			// instead.
			if (dest == null)
				dest = collision.gameObject.transform.parent.gameObject.GetPhotonView();
			// Destroy receives a quarter of fullBounceForce, 300 with the default of 1200, along
			// with the contact point.
			dest.RPC("Destroy", PhotonTargets.All, fullBounceForce / 4.0f, collision.contacts[0].point);
		}
		else
		{
			HandleBounce(collision, 1.0f);
		}
	}

	void HandleNonMovableObjectCollision(Collision collision)
	{
		if (dashCommandReceiver.isDashing)
		{
			Instantiate(HitParticleSystem, collision.contacts[0].point, transform.rotation);
		}

		HandleBounce(collision, 1f);
	}

	void HandleTreeCollision(Collision collision)
	{
		if (dashCommandReceiver.isDashing)
		{
			var dest = collision.gameObject.GetPhotonView();
			// Passes the player's facing so the tree shakes along the direction of the ram.
			dest.RPC("StartShaking", PhotonTargets.All, transform.forward);
			Instantiate(HitParticleSystem, collision.contacts[0].point, transform.rotation);
		}

		HandleBounce(collision, 1f);
	}

	void HandleCartCollision(Collision collision)
	{
		// Carts push eight times as hard; with the defaults that is 4800 when not dashing.
		HandleBounce(collision, 8f);
	}

	IEnumerator DisableKinematic(GameObject go, float time)
	{
		yield return new WaitForSeconds(time);
		go.GetComponent<Rigidbody>().isKinematic = false;
	}

	void HandleBounce(Collision collision, float forceMultiplier)
	{
		Vector3 forceVector = transform.position - collision.contacts[0].point;
		// Flattening before normalizing gives a horizontal push of unit length. A contact straight
		// below the player leaves a zero vector and so no push.
		forceVector.y = 0;
		forceVector.Normalize();
		// With the default of 1200 the push is 800 while dashing and 600 otherwise, before the
		// multiplier is applied.
		forceVector *= dashCommandReceiver.isDashing ? fullBounceForce / 1.5f : fullBounceForce / 2;
		forceVector *= forceMultiplier;
		ApplyFullBounce(forceVector);
	}

	void ApplyFullBounce(Vector3 force)
	{
		// Plays locally, in addition to the sound that the caller sends by RPC.
		Singleton<AudioManager>.Instance.PlaySISO("RamHit", 1.0f, null, false);
		GetComponent<PlayerManager>().StopAndLerpMovementBack(1.0f);
		GetComponent<PlayerManager>().DashLock(0.65f);
		// Clearing both velocities first means the impulse alone sets the rebound speed, rather
		// than adding to the motion the body already had.
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.AddForce(force, ForceMode.Impulse);
	}
}
