// Stand-in for the Unity engine's physics (UnityEngine): the queries (Raycast, SphereCast, OverlapSphere) on the colliders'
// boxes, and the fixed step (Engine's PhysicsStep): bodies move, dynamic bodies are pushed out of solid colliders along the
// shallowest axis, then the touching pairs get OnTriggerEnter/Stay/Exit or OnCollisionEnter/Stay/Exit by the engine's rules.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        /// <summary>Enabled colliders on active objects.</summary>
        internal static IEnumerable<Collider> Live() => Engine.AllComponents<Collider>().Where(c => c.enabled);
        static bool Accepts(Collider c, int mask, QueryTriggerInteraction q)
            => ((1 << c.gameObject.layer) & mask) != 0 && (!c.isTrigger || q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray, out _, maxDistance, layerMask, queryTriggerInteraction);
        /// <summary>The nearest box the ray enters within maxDistance; a box the ray starts in is not hit, as in the engine.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(ray, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>The colliders whose boxes come within radius of the position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Live().Where(c => Accepts(c, layerMask, queryTriggerInteraction) && c.bounds.SqrDistance(position) <= radius * radius).ToArray();

        static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            hitInfo = default;
            bool any = false;
            foreach (Collider c in Live())
                if (Accepts(c, layerMask, q) && CastBox(c, c.bounds, ray, radius, maxDistance, out RaycastHit h))
                {
                    hitInfo = h; maxDistance = h.distance; any = true;
                }
            return any;
        }

        /// <summary>A ray (swept by a sphere of the radius) against one box: where it enters, the face's normal and the distance.</summary>
        internal static bool CastBox(Collider c, Bounds box, Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            if (ray.direction == Vector3.zero) return false;
            box.extents += Vector3.one * radius;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-9f) { if (o < box.min[i] || o > box.max[i]) return false; continue; }
                float t1 = (box.min[i] - o) / d, t2 = (box.max[i] - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
            }
            if (axis < 0 || tmin > tmax || tmin < 0f || tmin > maxDistance) return false;
            Vector3 n = Vector3.zero;
            n[axis] = ray.direction[axis] > 0 ? -1f : 1f;
            hit = new RaycastHit { point = ray.GetPoint(tmin) - n * radius, normal = n, distance = tmin, collider = c };
            return true;
        }
    }

    static class PhysicsWorld
    {
        const float ContactOffset = 0.01f, StepOffset = 0.1f;

        class Pair { public Collider a, b; public bool trigger; public Vector3 point, normal; }
        class Entry
        {
            public Collider c; public Rigidbody body; public bool dynamic, trigger; public int index;
            public Bounds box; public Vector3 min, max;
            public void Measure() { box = c.bounds; min = box.min; max = box.max; }
            public bool Near(Vector3 lo, Vector3 hi, float d)
                => min.x <= hi.x + d && max.x >= lo.x - d && min.y <= hi.y + d && max.y >= lo.y - d && min.z <= hi.z + d && max.z >= lo.z - d;
        }

        static Dictionary<(Collider, Collider), Pair> touching = new Dictionary<(Collider, Collider), Pair>();

        static bool Dynamic(Rigidbody rb) => rb != null && !rb.isKinematic;

        internal static void Step(float dt)
        {
            foreach (Joint j in Engine.AllComponents<Joint>()) j.Step(dt);
            List<Rigidbody> bodies = Engine.AllComponents<Rigidbody>().ToList();
            foreach (Rigidbody rb in bodies) rb.Integrate(dt);
            var velocities = bodies.ToDictionary(rb => rb, rb => rb.velocity);
            var all = new List<Entry>();
            foreach (Collider c in Physics.Live())
            {
                Rigidbody rb = c.attachedRigidbody;
                var e = new Entry { c = c, body = rb, dynamic = Dynamic(rb), trigger = c.isTrigger, index = all.Count };
                e.Measure();
                all.Add(e);
            }
            PushOut(all);
            foreach (Entry e in all) if (e.dynamic) e.Measure();
            Report(FindPairs(all), velocities);
        }

        /// <summary>Each solid collider of a dynamic body leaves the solid colliders it overlaps along the axis of least overlap;
        /// against another dynamic body each moves half the way.</summary>
        static void PushOut(List<Entry> all)
        {
            foreach (Entry a in all)
            {
                if (a.trigger || !a.dynamic) continue;
                Bounds ba = a.c.bounds;
                foreach (Entry o in all)
                {
                    if (o.trigger || ReferenceEquals(o.body, a.body) || !o.dynamic && !o.Near(ba.min, ba.max, 0f)) continue;
                    if (!Penetration(ba, o.dynamic ? o.c.bounds : o.box, out Vector3 push)) continue;
                    if (o.dynamic) { a.body.Push(push * 0.5f); o.body.Push(-push * 0.5f); }
                    else a.body.Push(push);
                    ba = a.c.bounds;
                }
            }
        }

        /// <summary>How far a must move along axis k to leave b, on the side of its centre.</summary>
        static float Depth(Bounds a, Bounds b, int k) => a.center[k] < b.center[k] ? a.max[k] - b.min[k] : b.max[k] - a.min[k];

        /// <summary>The axis of the shallowest penetration; but a shallow one in height (up to StepOffset) counts as resting on (or
        /// under) a face, so a body sliding over the joint of two level tiles is not stopped at the second one's edge.</summary>
        static int Axis(Bounds a, Bounds b)
        {
            if (Depth(a, b, 1) <= StepOffset) return 1;
            int axis = 0;
            for (int k = 1; k < 3; k++) if (Depth(a, b, k) < Depth(a, b, axis)) axis = k;
            return axis;
        }

        static bool Penetration(Bounds a, Bounds b, out Vector3 push)
        {
            push = Vector3.zero;
            Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
            if (hi.x < lo.x || hi.y < lo.y || hi.z < lo.z) return false;
            int axis = Axis(a, b);
            push[axis] = a.center[axis] < b.center[axis] ? -Depth(a, b, axis) : Depth(a, b, axis);
            return true;
        }

        /// <summary>Touching pairs (boxes within the contact offset) that the engine reports: a Rigidbody on at least one side and
        /// not both on the same body; a trigger on either side makes a trigger pair, else a dynamic body is needed for a collision.
        /// So each pair has a trigger or a dynamic body's collider on one side: only those are tested against the rest.</summary>
        static List<Pair> FindPairs(List<Entry> all)
        {
            var pairs = new List<Pair>();
            foreach (Entry a in all)
            {
                if (!a.trigger && !a.dynamic) continue;
                foreach (Entry b in all)
                {
                    if (b == a || (b.trigger || b.dynamic) && b.index < a.index || !b.Near(a.min, a.max, ContactOffset)) continue;
                    if (ReferenceEquals(a.body, b.body)) continue;
                    bool trigger = a.trigger || b.trigger;
                    if (!trigger && !a.dynamic && !b.dynamic) continue;
                    Vector3 lo = Vector3.Max(a.box.min, b.box.min), hi = Vector3.Min(a.box.max, b.box.max);
                    int axis = Axis(a.box, b.box);
                    Vector3 normal = Vector3.zero;
                    normal[axis] = a.box.center[axis] < b.box.center[axis] ? -1f : 1f;
                    bool order = a.c.GetInstanceID() < b.c.GetInstanceID();
                    pairs.Add(new Pair { a = order ? a.c : b.c, b = order ? b.c : a.c, trigger = trigger, point = (lo + hi) * 0.5f, normal = order ? normal : -normal });
                }
            }
            return pairs;
        }

        /// <summary>Enter for new pairs, Stay for kept ones, Exit for ended ones whose colliders are still there (a destroyed or
        /// disabled collider ends its pairs without Exit, as in the engine).</summary>
        static void Report(List<Pair> now, Dictionary<Rigidbody, Vector3> velocities)
        {
            var previous = touching;
            touching = new Dictionary<(Collider, Collider), Pair>();
            foreach (Pair p in now) touching[(p.a, p.b)] = p;
            foreach (Pair p in now) Deliver(p, previous.ContainsKey((p.a, p.b)) ? "Stay" : "Enter", velocities);
            foreach (var old in previous)
                if (!touching.ContainsKey(old.Key) && old.Key.Item1.Live && old.Key.Item2.Live) Deliver(old.Value, "Exit", velocities);
        }

        static void Deliver(Pair p, string phase, Dictionary<Rigidbody, Vector3> velocities)
        {
            bool exit = phase == "Exit";
            Rigidbody ra = p.a.attachedRigidbody, rb = p.b.attachedRigidbody;
            if (p.trigger)
            {
                Send(p.a, ra, "OnTrigger" + phase, p.b);
                Send(p.b, rb, "OnTrigger" + phase, p.a);
                return;
            }
            Vector3 va = ra != null && velocities.TryGetValue(ra, out Vector3 x) ? x : Vector3.zero;
            Vector3 vb = rb != null && velocities.TryGetValue(rb, out Vector3 y) ? y : Vector3.zero;
            Send(p.a, ra, "OnCollision" + phase, new Collision
            {
                collider = p.b, rigidbody = rb, relativeVelocity = vb - va,
                contacts = exit ? new ContactPoint[0] : new[] { new ContactPoint { point = p.point, normal = p.normal, thisCollider = p.a, otherCollider = p.b } }
            });
            Send(p.b, rb, "OnCollision" + phase, new Collision
            {
                collider = p.a, rigidbody = ra, relativeVelocity = va - vb,
                contacts = exit ? new ContactPoint[0] : new[] { new ContactPoint { point = p.point, normal = -p.normal, thisCollider = p.b, otherCollider = p.a } }
            });
        }

        /// <summary>To every script (enabled or not, as the engine does) on the collider's object and on its body's object.</summary>
        static void Send(Collider self, Rigidbody body, string message, object arg)
        {
            SendTo(self.gameObject, message, arg);
            if (body != null && body.gameObject != self.gameObject) SendTo(body.gameObject, message, arg);
        }

        static void SendTo(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                if (!mb.destroyed) Engine.Send(mb, message, new[] { arg });
        }
    }

    public static partial class Engine
    {
        static partial void PhysicsStep() => PhysicsWorld.Step(Time.fixedDeltaTime);
    }
}
