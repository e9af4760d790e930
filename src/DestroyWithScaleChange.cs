/*
 * Eases the object's scale toward scaler for timeToDestroy seconds once enabled, then deactivates
 * the object rather than destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyWithScaleChange : MonoBehaviour
{
    public Vector3 scaler;
    public float timeToDestroy = 4;



    private void OnEnable()
    {
        StartCoroutine(ScaleDown());
    }

    IEnumerator ScaleDown()
    {
        float timer = 0;
        while (timer <= timeToDestroy)
        {
            // Each frame closes only a deltaTime share of the remaining gap, so scaler is
            // approached but may not be reached.
            transform.localScale = Vector3.Lerp(transform.localScale, scaler, Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }

        this.gameObject.SetActive(false);
    }
}
