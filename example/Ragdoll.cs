using UnityEngine;
using static Build;

public static partial class Scenes
{
    /// <summary>A ram model as a ragdoll: its body, resting 0.5 up in the ram and tied to the ram's body by a joint, and
    /// the armature's body inside it, turned as exported; RagdollController switches them between physics and Animator.</summary>
    static GameObject Ragdoll(GameObject model)
    {
        model.transform.localPosition = new Vector3(0, 0.5f, 0);
        model.Add<Rigidbody>(r => r.isKinematic = true);
        model.Add<FixedJoint>();
        Go("Armature", model.transform).Add<Rigidbody>(r => r.isKinematic = true).transform.localRotation = Quaternion.Euler(90, 0, 0);
        model.Add<RagdollController>();
        return model;
    }
}
