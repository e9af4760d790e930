// Stand-in for the Unity engine's ParticleSystem (UnityEngine): its modules keep their values; Play, Stop, Pause and Simulate
// keep the system's state and time (a system that does not loop stops after its duration and the particles' lifetime).
// No particles are made or drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, SingleSidedEdge = 12, MeshRenderer = 13, SkinnedMeshRenderer = 14 }
    public enum ParticleSystemMeshShapeType { Vertex, Edge, Triangle }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public float constant { get => constantMax; set => constantMax = value; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        [Serializable]
        public struct Burst
        {
            public float time;
            public MinMaxCurve count;
            public int cycleCount;
            public float repeatInterval;
            public Burst(float time, MinMaxCurve count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; }
        }

        [Serializable]
        public class MainModule
        {
            public float duration = 5f, simulationSpeed = 1f;
            public bool loop = true, playOnAwake = true;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startDelay, gravityModifier;
            public MinMaxGradient startColor = Color.white;
            public int maxParticles = 1000;
        }

        [Serializable]
        public class EmissionModule
        {
            public bool enabled = true;
            public MinMaxCurve rateOverTime = 10f;
            Burst[] bursts = new Burst[0];
            public int burstCount { get => bursts.Length; set => Array.Resize(ref bursts, value); }
            public void SetBurst(int index, Burst burst) { if (index >= bursts.Length) Array.Resize(ref bursts, index + 1); bursts[index] = burst; }
            public Burst GetBurst(int index) => bursts[index];
            public void SetBursts(Burst[] list) => bursts = (Burst[])list.Clone();
        }

        [Serializable]
        public class ShapeModule
        {
            public bool enabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f, angle = 25f;
            public Vector3 position, rotation, scale = Vector3.one;
            public Mesh mesh;
            public ParticleSystemMeshShapeType meshShapeType;
        }

        [Serializable]
        public class VelocityOverLifetimeModule
        {
            public bool enabled;
            public MinMaxCurve x, y, z, orbitalOffsetX, orbitalOffsetY, orbitalOffsetZ;
        }

        [Serializable]
        public class TriggerModule
        {
            public bool enabled;
            Component[] colliders = new Component[0];
            public int maxColliderCount => colliders.Length;
            public void SetCollider(int index, Component collider) { if (index >= colliders.Length) Array.Resize(ref colliders, index + 1); colliders[index] = collider; }
            public Component GetCollider(int index) => index < colliders.Length ? colliders[index] : null;
        }

        MainModule m_Main = new MainModule();
        EmissionModule m_Emission = new EmissionModule();
        ShapeModule m_Shape = new ShapeModule();
        VelocityOverLifetimeModule m_Velocity = new VelocityOverLifetimeModule();
        TriggerModule m_Trigger = new TriggerModule();
        [NonSerialized] bool playing, paused;
        [NonSerialized] float startedAt, pausedTime;

        public MainModule main => m_Main;
        public EmissionModule emission => m_Emission;
        public ShapeModule shape => m_Shape;
        public VelocityOverLifetimeModule velocityOverLifetime => m_Velocity;
        public TriggerModule trigger => m_Trigger;

        float Elapsed => paused ? pausedTime : (Time.time - startedAt) * m_Main.simulationSpeed;
        /// <summary>
        /// A system that does not loop counts as alive until its duration plus the largest start
        /// lifetime has passed. This stands in for Unity's check that its last particle has died.
        /// </summary>
        bool Alive => playing && (m_Main.loop || Elapsed < m_Main.duration + m_Main.startLifetime.constantMax);
        public float time => !playing ? 0f : m_Main.loop && m_Main.duration > 0 ? Elapsed % m_Main.duration : Mathf.Min(Elapsed, m_Main.duration);
        public bool isPlaying => Alive && !paused;
        public bool isPaused => Alive && paused;
        public bool isStopped => !Alive;
        public bool isEmitting => isPlaying && (m_Main.loop || Elapsed < m_Main.duration);

        ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (ps.isPlaying) continue;
                float from = ps.isPaused ? ps.pausedTime : 0f;
                ps.playing = true; ps.paused = false;
                ps.startedAt = Time.time - from / Mathf.Max(ps.m_Main.simulationSpeed, 1e-6f);
            }
        }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            // stopBehavior is ignored here and the system stops at once. Unity's StopEmitting lets
            // existing particles live out their lifetime, and only StopEmittingAndClear removes
            // them.
            foreach (ParticleSystem ps in Family(withChildren)) { ps.playing = false; ps.paused = false; }
        }
        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren).Where(p => p.isPlaying)) { ps.pausedTime = ps.Elapsed; ps.paused = true; }
        }
        /// <summary>
        /// Clear and Emit do nothing here, because this stub holds no particles. In Unity, Clear
        /// removes all live particles and Emit adds count new ones at once.
        /// </summary>
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) { }
        /// <summary>Fast-forwards by t seconds (from the start when restart) and leaves the system paused there, as the engine does.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            // fixedTimeStep is ignored; no particles are stepped, and only the paused time is set.
            foreach (ParticleSystem ps in Family(withChildren))
            {
                float from = !restart && ps.Alive ? ps.Elapsed : 0f;
                ps.playing = true; ps.paused = true; ps.pausedTime = from + t;
            }
        }
    }
}
