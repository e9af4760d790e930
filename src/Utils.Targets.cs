using UnityEngine;

public static partial class Utils
{
    /// <summary>
    /// Moves pos to a random point on the ground plane within radius of it.
    /// </summary>
    public static void RandomizeTargetPosition(ref Vector3 pos, float radius)
    {
        Vector3 offset = Random.insideUnitSphere * radius;
        offset.y = 0f;
        pos += offset;
    }
}
