// Stand-in for the Unity engine's physics (UnityEngine): Rigidbody with the force modes and constraints, and the joints.
// A body moves its own transform by its velocity at each fixed step (Engine's PhysicsStep); torque turns into angular
// velocity (the inertia taken as the mass) that rotates the transform. A SpringJoint pulls its body toward the connected
// anchor; other joints keep their values.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        [NonSerialized] Vector3 v, w, accel, angularAccel;
        [NonSerialized] bool sleeping;

        public Vector3 velocity { get => v; set { v = value; sleeping = false; } }
        public Vector3 angularVelocity { get => w; set { w = value; sleeping = false; } }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 worldCenterOfMass => transform.position;

        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        /// <summary>Stops the body for the next step.</summary>
        public void Sleep() { v = w = Vector3.zero; sleeping = true; }
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;

        /// <summary>Force and Acceleration act over the next fixed step; Impulse and VelocityChange change the velocity at once. Mass divides Force and Impulse.</summary>
        static void Apply(ref Vector3 vel, ref Vector3 acc, Vector3 f, ForceMode mode, float m)
        {
            switch (mode)
            {
                case ForceMode.Force: acc += f / m; break;
                case ForceMode.Acceleration: acc += f; break;
                case ForceMode.Impulse: vel += f / m; break;
                default: vel += f; break;
            }
        }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Apply(ref v, ref accel, force, mode, mass);
            sleeping = false;
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Apply(ref w, ref angularAccel, torque, mode, mass);
            sleeping = false;
        }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        /// <summary>Pushes away from the explosion centre (lowered by upwardsModifier for the direction), with the force falling
        /// linearly to zero at the radius, measured to the closest point of the body's colliders; radius 0 gives the full force.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 closest = worldCenterOfMass;
            float best = float.PositiveInfinity;
            foreach (Collider c in GetComponentsInChildren<Collider>())
                if (c.Live && c.attachedRigidbody == this)
                {
                    Vector3 p = c.ClosestPoint(explosionPosition);
                    if ((p - explosionPosition).sqrMagnitude < best) { best = (p - explosionPosition).sqrMagnitude; closest = p; }
                }
            float distance = Vector3.Distance(closest, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius) return;
            Vector3 dir = (worldCenterOfMass - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(dir * (explosionForce * falloff), mode);
        }

        Vector3 Free(Vector3 vec, int shift)
        {
            int c = (int)constraints >> shift;
            return new Vector3((c & 2) != 0 ? 0 : vec.x, (c & 4) != 0 ? 0 : vec.y, (c & 8) != 0 ? 0 : vec.z);
        }

        /// <summary>One fixed step: forces, gravity, drag, constraints, then the move and the turn.</summary>
        internal void Integrate(float dt)
        {
            if (isKinematic || sleeping) { accel = angularAccel = Vector3.zero; sleeping = false; return; }
            v += (accel + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            v *= 1f / (1f + drag * dt);
            w += angularAccel * dt;
            w *= 1f / (1f + angularDrag * dt);
            w = Vector3.ClampMagnitude(w, maxAngularVelocity);
            accel = angularAccel = Vector3.zero;
            v = Free(v, 0);
            w = Free(w, 3);
            if (v != Vector3.zero) transform.position += v * dt;
            if (w.sqrMagnitude > 1e-12f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
        }

        /// <summary>Moves the body out of a collider and takes away its speed into it.</summary>
        internal void Push(Vector3 push)
        {
            push = Free(push, 0);
            if (push == Vector3.zero) return;
            transform.position += push;
            Vector3 n = push.normalized;
            float into = Vector3.Dot(v, n);
            if (into < 0) v -= n * into;
        }
    }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor, connectedAnchor;
        public bool autoConfigureConnectedAnchor = true, enableCollision;
        public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity;
        [NonSerialized] bool configured;

        internal Vector3 ConnectedWorld => connectedBody != null ? connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;

        /// <summary>With auto-configure, the connected anchor is taken where the anchor is at the first step.</summary>
        internal void Step(float dt)
        {
            if (autoConfigureConnectedAnchor && !configured)
            {
                Vector3 a = transform.TransformPoint(anchor);
                connectedAnchor = connectedBody != null ? connectedBody.transform.InverseTransformPoint(a) : a;
            }
            configured = true;
            Rigidbody body = GetComponent<Rigidbody>();
            if (body != null) Pull(body, dt);
        }
        internal virtual void Pull(Rigidbody body, float dt) { }
    }

    public class FixedJoint : Joint { }

    /// <summary>Pulls the anchor toward the connected anchor with spring × the stretch beyond [minDistance, maxDistance], damped.</summary>
    public class SpringJoint : Joint
    {
        public float spring = 10f, damper = 0.2f, minDistance, maxDistance, tolerance = 0.025f;

        internal override void Pull(Rigidbody body, float dt)
        {
            Vector3 d = ConnectedWorld - transform.TransformPoint(anchor);
            float dist = d.magnitude;
            float stretch = dist > maxDistance ? dist - maxDistance : dist < minDistance ? dist - minDistance : 0f;
            if (Mathf.Abs(stretch) <= tolerance || dist < 1e-6f) return;
            Vector3 relative = body.velocity - (connectedBody != null ? connectedBody.velocity : Vector3.zero);
            Vector3 n = d / dist;
            Vector3 f = n * (spring * stretch - damper * Vector3.Dot(relative, n));
            body.AddForce(f);
            if (connectedBody != null) connectedBody.AddForce(-f);
        }
    }
}
