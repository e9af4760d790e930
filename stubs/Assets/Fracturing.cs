// Stand-in for the fracturing asset: FracturedObject (its chunks are child objects) and FracturedChunk (detached: a free rigid body).
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
    /// <summary>The object's unbroken mesh, drawn while it is whole.</summary>
    public GameObject SingleMeshObject;

    /// <summary>Detaches every chunk under the object.</summary>
    public void CollapseChunks()
    {
        foreach (FracturedChunk chunk in GetComponentsInChildren<FracturedChunk>(true)) chunk.DetachFromObject(false);
    }
}

public class FracturedChunk : MonoBehaviour
{
    public bool IsDetachedChunk;

    /// <summary>The chunk leaves its object (keeping its place in the world) and falls as a non-kinematic Rigidbody.</summary>
    public void DetachFromObject(bool bCheckStructureIntegrity = true)
    {
        if (IsDetachedChunk) return;
        IsDetachedChunk = true;
        transform.SetParent(null, true);
        Rigidbody body = GetComponent<Rigidbody>();
        if (body == null) body = gameObject.AddComponent<Rigidbody>();
        body.isKinematic = false;
    }
}
