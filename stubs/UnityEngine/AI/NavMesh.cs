// Stand-in for the Unity engine's navigation (UnityEngine.AI): the walkable ground is the top face of every solid collider that
// physics does not move (static, or on a kinematic body). NavMesh.SamplePosition projects onto it, CalculatePath gives the
// straight path, Raycast is true where the segment leaves the ground; a NavMeshAgent walks straight to its destination at its
// speed, at the ground's height. OffMeshLink keeps its values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position, normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];
        public Vector3[] corners => (Vector3[])points.Clone();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { points = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>How far a point may be from the ground to count as on it (path ends, agents), the step of Raycast's walk and
        /// the height it may climb or drop in a step.</summary>
        internal const float Snap = 2f, Step = 0.1f, Climb = 0.5f;
        static readonly Vector3 Nowhere = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

        static IEnumerable<Bounds> Ground()
            => Physics.Live().Where(c => !c.isTrigger && c.attachedRigidbody is var rb && (rb == null || rb.isKinematic)).Select(c => c.bounds);

        /// <summary>The nearest point of a top face within maxDistance.</summary>
        internal static bool Nearest(Vector3 p, float maxDistance, out Vector3 point)
        {
            float best = maxDistance * maxDistance;
            bool found = false;
            point = Nowhere;
            foreach (Bounds b in Ground())
            {
                var q = new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), b.max.y, Mathf.Clamp(p.z, b.min.z, b.max.z));
                float d = (q - p).sqrMagnitude;
                if (d <= best) { best = d; point = q; found = true; }
            }
            return found;
        }

        /// <summary>The height of the top face right under (x, z) closest to p.y, within climb of it.</summary>
        internal static bool GroundAt(Vector3 p, float climb, out float y)
        {
            y = p.y;
            float best = climb;
            bool found = false;
            foreach (Bounds b in Ground())
                if (p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z && Math.Abs(b.max.y - p.y) <= best)
                {
                    best = Math.Abs(b.max.y - p.y); y = b.max.y; found = true;
                }
            return found;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = Nowhere, distance = float.PositiveInfinity };
            if (areaMask == 0 || !Nearest(sourcePosition, maxDistance, out Vector3 p)) return false;
            hit = new NavMeshHit { position = p, normal = Vector3.up, distance = Vector3.Distance(p, sourcePosition), mask = 1, hit = true };
            return true;
        }

        /// <summary>The straight path between the two ends put on the ground; false when either has no ground near.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.ClearCorners();
            if (areaMask == 0 || !Nearest(sourcePosition, Snap, out Vector3 a) || !Nearest(targetPosition, Snap, out Vector3 b)) return false;
            path.points = new[] { a, b };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        /// <summary>Walks the ground from the source toward the target in small steps; true where the ground ends (hit.position is
        /// the last point on it), false when the target is reached.</summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            if (!Nearest(sourcePosition, Snap, out Vector3 p))
            {
                hit = new NavMeshHit { position = sourcePosition, hit = true };
                return true;
            }
            Vector3 d = targetPosition - sourcePosition;
            d.y = 0f;
            float length = d.magnitude;
            Vector3 dir = length > 0 ? d / length : Vector3.zero;
            Vector3 last = p;
            for (float t = Step; length > 0; t += Step)
            {
                float s = Math.Min(t, length);
                var q = new Vector3(p.x + dir.x * s, last.y, p.z + dir.z * s);
                if (!GroundAt(q, Climb, out float y))
                {
                    hit = new NavMeshHit { position = last, normal = -dir, distance = Vector3.Distance(p, last), mask = 1, hit = true };
                    return true;
                }
                last = new Vector3(q.x, y, q.z);
                if (s >= length) break;
            }
            hit = new NavMeshHit { position = last, normal = Vector3.up, distance = length, mask = 1 };
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance, baseOffset, radius = 0.5f, height = 2f;
        public bool updatePosition = true, updateRotation = true, autoBraking = true;
        [NonSerialized] Vector3 target, vel;
        [NonSerialized] bool hasTarget, stopped;

        public bool isStopped { get => stopped; set => stopped = value; }
        public bool hasPath => hasTarget;
        public bool pathPending => false;
        public Vector3 velocity { get => vel; set => vel = value; }
        public bool isOnNavMesh => isActiveAndEnabled && NavMesh.Nearest(transform.position - Vector3.up * baseOffset, NavMesh.Snap, out _);
        public Vector3 destination { get => hasTarget ? target : transform.position; set => SetDestination(value); }
        public float remainingDistance => hasTarget ? Vector3.Distance(transform.position - Vector3.up * baseOffset, target) : 0f;

        /// <summary>Heads for the ground point nearest the target.</summary>
        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            if (!NavMesh.Nearest(target, NavMesh.Snap, out Vector3 p)) return false;
            this.target = p;
            hasTarget = true;
            return true;
        }
        public void ResetPath() { hasTarget = false; vel = Vector3.zero; }
        public bool Warp(Vector3 newPosition)
        {
            if (!NavMesh.Nearest(newPosition, NavMesh.Snap, out Vector3 p)) return false;
            transform.position = p + Vector3.up * baseOffset;
            ResetPath();
            return true;
        }

        /// <summary>One frame of walking: straight toward the destination at speed, stopping at the stopping distance (on the
        /// destination itself when that is 0), turning at angularSpeed.</summary>
        void Walk(float dt)
        {
            vel = Vector3.zero;
            if (!hasTarget || stopped || dt <= 0) return;
            Vector3 pos = transform.position, to = target - pos;
            to.y = 0f;
            float dist = to.magnitude;
            if (dist < 1e-5f || stoppingDistance > 0 && dist <= stoppingDistance) return;
            Vector3 next = dist - speed * dt <= stoppingDistance
                ? (stoppingDistance > 0 ? pos + to / dist * (dist - stoppingDistance) : target + Vector3.up * baseOffset)
                : pos + to / dist * (speed * dt);
            if (NavMesh.GroundAt(next - Vector3.up * baseOffset, NavMesh.Climb, out float y)) next.y = y + baseOffset;
            vel = (next - pos) / dt;
            if (updatePosition) transform.position = next;
            if (updateRotation) transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(to), angularSpeed * dt);
        }

        internal static void WalkAll()
        {
            foreach (NavMeshAgent a in Engine.AllComponents<NavMeshAgent>())
                if (a.enabled && !a.destroyed) a.Walk(Time.deltaTime);
        }
    }

    public class OffMeshLink : Behaviour
    {
        public Transform startTransform, endTransform;
        public bool activated = true, biDirectional = true;
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void BeforeUpdate()
        {
            AI.NavMeshAgent.WalkAll();
            Animator.AdvanceAll();
        }
    }
}
