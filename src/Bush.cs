/*
 * A bush that sets InBush on players inside its trigger and starts the inherited Shake coroutine
 * only when none is already running.
 */
using UnityEngine;

public class Bush : PlantController
{
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
			other.GetComponent<PlayerManager>().InBush = true;
	}

	void OnTriggerStay(Collider other)
	{
		if (other.gameObject.tag == "Player" && ShakingCoroutine == null)
			ShakingCoroutine = StartCoroutine(Shake());
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "Player")
			other.GetComponent<PlayerManager>().InBush = false;
	}
}
