/*
 * Plays one of four numbered death sounds, chosen at random, for the named object.
 */
using System.Numerics;
using UnityEngine;

public class AudioHelper : MonoBehaviour
{
    public static void PlayRandomDeathSound(string objName)
    {
        int soundIndex = Random.Range(1, 5);
        Singleton<AudioManager>.Instance.PlaySISO("DeathSound" + soundIndex, 1, objName);
    }
}
