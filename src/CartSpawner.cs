/*
 * On the master client only, spawns a Cart room object at this spawner's position and rotation,
 * SpawnDelayTime seconds after SpawnCart is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CartSpawner : Photon.PunBehaviour
{
    public float SpawnDelayTime = 1f;

    public void SpawnCart()
    {
        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(SpawnCartDelayed(SpawnDelayTime));
        }
    }

    IEnumerator SpawnCartDelayed(float time)
    {
        yield return new WaitForSeconds(time);
        PhotonNetwork.InstantiateSceneObject("Cart", transform.position, transform.rotation, 0, null);
    }
}
