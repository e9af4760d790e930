/*
 * Spins its rigidbody about world up each physics step, applying rotateForce as acceleration
 * torque so the body's mass does not change the result.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [SerializeField]
    public float rotateForce = 200f;
    private Rigidbody rigidbody;

    void Start()
    {
        // Fetched once in Start, so the object needs a Rigidbody before FixedUpdate runs.
        rigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        rigidbody.AddTorque(Vector3.up * rotateForce, ForceMode.Acceleration);
    }
}
