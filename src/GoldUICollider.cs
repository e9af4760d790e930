/*
 * Relays each particle collision on this object to the listeners of a parameterless UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class GoldUICollider : MonoBehaviour {

	public UnityEvent particleCollissionEvent = new UnityEvent ();

	void OnParticleCollision(GameObject other)
	{
		if (particleCollissionEvent != null) 
		{
			particleCollissionEvent.Invoke ();
		}
	}
}
