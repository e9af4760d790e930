using UnityEngine;

/// <summary>
/// A tree whose leaves shake, pushed away from the ram, when a dashing ram hits it (RPC
/// "StartShaking").
/// </summary>
public class TreeController : PlantController
{
    [PunRPC]
    void StartShaking(Vector3 direction)
    {
        playerDirection = direction;
        if (ShakingCoroutine == null)
            ShakingCoroutine = StartCoroutine(Shake());
    }
}
