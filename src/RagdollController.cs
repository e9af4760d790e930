/*
 * Switches a character between animator-driven and physics-driven ragdoll poses. Enabling turns
 * off the animator, makes every collected rigidbody dynamic, pushes them, and attaches the joint
 * to the parent's rigidbody. Disabling makes the bodies kinematic again and either snaps the first
 * two bodies to a rest pose or records the current pose and blends from it to the animated pose in
 * LateUpdate over ragdollToAnimationTransitionTime. Pressing P toggles the state through
 * IsRagdollEnabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class RagdollController : MonoBehaviour
{
    public float ragdollToAnimationTransitionTime = 1f;

    Animator animator;
    List<Rigidbody> ragdollRigidbodies = new List<Rigidbody>();
    Joint joint;

    bool isRagdollEnabled;
    bool transitioningToAnimation = false;
    float enableAnimationStartTime;

    /// <summary>
    /// Indexed in step with ragdollRigidbodies; filled only on a non-immediate disable and read by
    /// the blend in LateUpdate.
    /// </summary>
    List<Vector3> savedJointPositions;
    List<Quaternion> savedJointRotations;

    public bool IsRagdollEnabled
    {
        get { return isRagdollEnabled; }
        // The flag is stored before the call, so it changes even when DisableRagdoll returns early
        // during a running blend.
        set
        {
            isRagdollEnabled = value;

            if(isRagdollEnabled)
                EnableRagdoll();
            else
                DisableRagdoll(false);
        }
    }

    private void Awake()
    {
        // The object's own rigidbody, if present, becomes index 0, ahead of the children; indices
        // 0 and 1 get fixed rest poses elsewhere, so this order matters and at least two bodies
        // are needed.
        if (GetComponent<Rigidbody>() != null)
            ragdollRigidbodies.Add(GetComponent<Rigidbody>());

        FindRagdollRigidbodiesInChildren(transform);

        animator = GetComponentInChildren<Animator>();
        joint = GetComponent<Joint>();
    }

    /// <summary>
    /// Depth-first walk over the whole hierarchy, adding each child's rigidbody before descending
    /// into that child.
    /// </summary>
    void FindRagdollRigidbodiesInChildren(Transform startTransform)
    {
        foreach (Transform child in startTransform)
        {
            Rigidbody rb = child.GetComponent<Rigidbody>();
            if (rb != null)
            {
                ragdollRigidbodies.Add(rb);
            }

            FindRagdollRigidbodiesInChildren(child);
        }
    }

    public void DisableRagdoll(bool immediately)
    {
        // A disable request while a blend is running is ignored; EnableRagdoll clears this flag,
        // so enabling can still interrupt a blend.
        if (transitioningToAnimation)
            return;

        animator.enabled = true;
        joint.connectedBody = null;
        transitioningToAnimation = false;

        foreach (var ragdollRigidbody in ragdollRigidbodies)
        {
            ragdollRigidbody.isKinematic = true;
            ragdollRigidbody.interpolation = RigidbodyInterpolation.None;
        }

        if (!immediately)
        {
            // Captures the ragdoll pose while the bodies are still where physics left them, as the
            // start point for the blend.
            SaveCurrentJointPosition();
            SaveCurrentJointRotations();

            enableAnimationStartTime = Time.time;
            transitioningToAnimation = true;
            animator.enabled = true;
        }
        else
        {
            // Immediate mode skips blending and places the first two bodies at the same targets
            // the blend ends on.
            ragdollRigidbodies[0].transform.localPosition = new Vector3(0, 0.5f, 0);
            ragdollRigidbodies[0].transform.localRotation = Quaternion.identity;

            ragdollRigidbodies[1].transform.localPosition = Vector3.zero;
            ragdollRigidbodies[1].transform.localRotation = Quaternion.Euler(90, 0, 0);
        }
    }

    void SaveCurrentJointPosition()
    {
        savedJointPositions = new List<Vector3>();
        for (int i = 0; i < ragdollRigidbodies.Count; i++)
        {
            savedJointPositions.Add(ragdollRigidbodies[i].transform.localPosition);
        }
    }

    void SaveCurrentJointRotations()
    {
        savedJointRotations = new List<Quaternion>();
        for (int i = 0; i < ragdollRigidbodies.Count; i++)
        {
            savedJointRotations.Add(ragdollRigidbodies[i].transform.localRotation);
        }
    }

    /// <summary>
    /// Runs after the animator has posed the bones this frame, so for bodies from index 2 on, the
    /// current local transform is the animated pose being blended toward.
    /// </summary>
    private void LateUpdate()
    {
        if(transitioningToAnimation)
        {
            // With a transition time of 1, a blend started 0.25 seconds ago gives 0.25: a quarter
            // of the way from the saved ragdoll pose to the target.
            float blendFraction = (Time.time - enableAnimationStartTime) / 
                        (ragdollToAnimationTransitionTime);

            // Clamping makes the fraction reach exactly 1 at the end, which the check below needs
            // to stop the blend.
            blendFraction = Mathf.Clamp01(blendFraction);

            ragdollRigidbodies[0].transform.localPosition = Vector3.Lerp(savedJointPositions[0], 
                new Vector3(0, 0.5f, 0), 
                blendFraction);

            ragdollRigidbodies[0].transform.localRotation = Quaternion.Lerp(savedJointRotations[0],
                Quaternion.identity,
                blendFraction);

            ragdollRigidbodies[1].transform.localPosition = Vector3.Lerp(savedJointPositions[1],
                Vector3.zero,
                blendFraction);

            ragdollRigidbodies[1].transform.localRotation = Quaternion.Lerp(savedJointRotations[1],
                Quaternion.Euler(90, 0, 0),
                blendFraction);

            // Each body from index 2 on is drawn from its saved pose toward the animator's pose,
            // so at fraction 1 it matches the animation exactly.
            for(int i = 2; i < ragdollRigidbodies.Count; i++)
            {
                ragdollRigidbodies[i].transform.localPosition = Vector3.Lerp(savedJointPositions[i],
                    ragdollRigidbodies[i].transform.localPosition,
                    blendFraction);

                ragdollRigidbodies[i].transform.localRotation = Quaternion.Lerp(savedJointRotations[i],
                    ragdollRigidbodies[i].transform.localRotation,
                    blendFraction);
            }

            if (blendFraction == 1)
                transitioningToAnimation = false;
        }
    }

    public void EnableRagdoll()
    {
        animator.enabled = false;
        transitioningToAnimation = false;

        foreach (var ragdollRigidbody in ragdollRigidbodies)
        {
            ragdollRigidbody.isKinematic = false;
            ragdollRigidbody.interpolation = RigidbodyInterpolation.Interpolate;

            // Every body gets the same large upward velocity change at a point half a unit in
            // front of the object.
            ragdollRigidbody.AddForceAtPosition(Vector3.up * 1000000, transform.position + transform.forward * 0.5f, ForceMode.VelocityChange);
        }

        // Needs a parent transform; the joint ties the ragdoll to the parent's rigidbody while
        // physics drives it.
        joint.connectedBody = transform.parent.GetComponent<Rigidbody>();

        // Adds a spin about the object's right axis to the first body only.
        ragdollRigidbodies[0].AddTorque(transform.right * -300000f, ForceMode.Impulse);
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.P))
        {
            IsRagdollEnabled = !IsRagdollEnabled;
        }
    }
}
