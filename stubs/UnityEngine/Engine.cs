// Stand-in for the Unity engine (UnityEngine): the frame loop, the lifecycle messages, coroutines, Invoke and destroying.
// Engine is the stand-in's own hook (not a Unity type): the example and tests drive frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal const string DontDestroyScene = "DontDestroyOnLoad";

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Component> allComponents = new List<Component>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Component> pending = new List<Component>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float time)> destroyTimers = new List<(Object, float)>();
        static readonly List<(int frame, Action action)> posted = new List<(int, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static int assetMode;
        static int loading;
        static bool inFrame;
        static float fixedAccumulator;

        /// <summary>Every exception a script threw inside a message, coroutine or callback, in order.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Called after the coroutines of each frame (tweens run here).</summary>
        public static event Action Ticked;
        /// <summary>Called by Reset, so that each stand-in clears its own state.</summary>
        public static event Action Resetting;
        public static bool InFrame => inFrame;

        static partial void PhysicsStep();
        static partial void BeforeUpdate();

        // ---------- registries ----------
        internal static void RegisterRoot(GameObject go) { if (!roots.Contains(go)) { roots.Add(go); if (go.sceneName == null) go.sceneName = SceneManagement.SceneManager.activeSceneName; } }
        internal static void UnregisterRoot(GameObject go) => roots.Remove(go);
        internal static IEnumerable<GameObject> Roots() => roots.ToArray().Where(r => !r.destroyed);
        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive)
            => Roots().SelectMany(r => r.Walk(includeInactive)).ToList();

        /// <summary>Live components of a type on objects active in the hierarchy.</summary>
        public static IEnumerable<T> AllComponents<T>() where T : class
        {
            foreach (Component c in allComponents.ToArray())
                if (!c.destroyed && c is T t && c.go.activeInHierarchy) yield return t;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject)) return AllGameObjects(false).Cast<Object>();
            return allComponents.ToArray().Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.go.activeInHierarchy).Cast<Object>();
        }

        // ---------- loading (deferred Awake) ----------
        public static void BeginLoading() => loading++;
        public static void EndLoading()
        {
            if (--loading > 0) return;
            while (pending.Count > 0)
            {
                Component[] batch = pending.ToArray();
                pending.Clear();
                foreach (Component c in batch) Activate(c);
            }
        }

        /// <summary>Builds objects as assets (prefabs): they live outside the scenes and get no messages until instantiated.</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            assetMode++;
            try { return build(); } finally { assetMode--; }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.go.isAsset) return;
            allComponents.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            Activate(c);
        }

        static void Activate(Component c)
        {
            if (c.destroyed || c.go.isAsset) return;
            if (!allComponents.Contains(c)) { allComponents.Add(c); if (c is MonoBehaviour m) behaviours.Add(m); }
            if (!c.go.activeInHierarchy) return;
            if (loading > 0) { if (!pending.Contains(c)) pending.Add(c); return; }
            if (!(c is Behaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour) Send(b, "Awake", null);
            }
            if (b.destroyed || !b.go.activeInHierarchy) return;
            if (b.enabled && !b.enableCalled)
            {
                b.enableCalled = true;
                if (b is MonoBehaviour mb)
                {
                    Send(b, "OnEnable", null);
                    if (!mb.started && !mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); }
                }
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (active)
            {
                foreach (GameObject g in go.Walk(false).ToList())
                    foreach (Component c in g.components.ToArray()) Activate(c);
            }
            else
            {
                foreach (GameObject g in WalkSelfActive(go).ToList())
                    foreach (Component c in g.components.ToArray()) Deactivate(c, true);
            }
        }

        static IEnumerable<GameObject> WalkSelfActive(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.children.ToArray())
                if (c.go.activeSelf) foreach (GameObject g in WalkSelfActive(c.go)) yield return g;
        }

        static void Deactivate(Component c, bool stopCoroutines)
        {
            if (c is Behaviour b && b.enableCalled)
            {
                b.enableCalled = false;
                if (b is MonoBehaviour) Send(b, "OnDisable", null);
            }
            if (stopCoroutines && c is MonoBehaviour mb) StopAllCoroutines(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || b.go.isAsset || b.destroyed) return;
            if (b.enabled) Activate(b);
            else Deactivate(b, false);
        }

        // ---------- destroying ----------
        internal static void QueueDestroy(Object obj)
        {
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        internal static void DestroyLater(Object obj, float t) => destroyTimers.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = go.Walk(true).ToList();
                if (go.activeInHierarchy)
                    foreach (GameObject g in WalkSelfActive(go).ToList())
                        foreach (Component c in g.components.ToArray()) Deactivate(c, true);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb)
                        {
                            StopAllCoroutines(mb);
                            if (mb.awoken) Send(mb, "OnDestroy", null);
                        }
                foreach (GameObject g in all)
                    foreach (Component c in g.components) c.destroyed = true;
                Transform t = go.transform;
                if (t.parentRaw != null) t.parentRaw.children.Remove(t);
                t.parentRaw = null;
                foreach (GameObject g in all) { g.destroyed = true; roots.Remove(g); }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component."); return; }
                Deactivate(c, true);
                if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy", null);
                c.destroyed = true;
                c.go.RemoveComponent(c);
            }
            else obj.destroyed = true;
        }

        // ---------- messages ----------
        internal static MethodInfo FindMethod(Type type, string name, int argCount = -1)
        {
            if (!methodCache.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
                }
                methodCache[(type, name)] = found = list.ToArray();
            }
            if (found.Length == 0) return null;
            if (argCount >= 0) foreach (MethodInfo m in found) if (m.GetParameters().Length == argCount) return m;
            return found[0];
        }

        /// <summary>Calls a method by name, as the engine calls messages; an exception is logged, not thrown.</summary>
        public static bool Send(object target, string name, object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args?.Length ?? 0);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] call = null;
            if (ps.Length > 0)
            {
                call = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                    call[i] = args != null && i < args.Length ? args[i] : ps[i].HasDefaultValue ? ps[i].DefaultValue : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
            }
            try
            {
                object result = m.Invoke(target, call);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e, target as Object); }
            catch (ArgumentException e) { LogException(e, target as Object); }
            return true;
        }

        /// <summary>Sends a message to every script on an active object, as PUN sends its callbacks.</summary>
        public static void SendToAll(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy) Send(mb, name, args);
        }

        public static void LogException(Exception e, Object context = null)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("Exception" + (context is null ? "" : " in " + context.name) + ": " + e);
            Debug.LogException(e, context);
        }

        /// <summary>Runs an action, logging what it throws as the engine does.</summary>
        public static void Safe(Action action)
        {
            try { action(); } catch (Exception e) { LogException(e); }
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.wait = CoroutineWait.None;
            while (!co.done)
            {
                if (co.stack.Count == 0) { Finish(co); return; }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e, co.owner); Finish(co); return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case null: co.wait = CoroutineWait.NextFrame; co.frame = Time.frameCount; return;
                    case WaitForSeconds w: co.wait = CoroutineWait.Seconds; co.until = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: co.wait = CoroutineWait.EndOfFrame; return;
                    case WaitForFixedUpdate _: co.wait = CoroutineWait.Fixed; return;
                    case CustomYieldInstruction c:
                        if (!c.keepWaiting) continue;
                        co.wait = CoroutineWait.Condition; co.condition = () => !c.keepWaiting; return;
                    case Coroutine other:
                        if (other.done) continue;
                        co.wait = CoroutineWait.Routine; co.waitOn = other; return;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    default: co.wait = CoroutineWait.NextFrame; co.frame = Time.frameCount; return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void ResumeCoroutines(Func<Coroutine, bool> due)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { Finish(co); continue; }
                if (due(co)) Step(co);
            }
        }

        static bool DueInUpdate(Coroutine co)
        {
            switch (co.wait)
            {
                case CoroutineWait.NextFrame: return co.frame < Time.frameCount;
                case CoroutineWait.Seconds: return Time.time >= co.until - 1e-5f;
                case CoroutineWait.Condition: return co.condition();
                case CoroutineWait.Routine: return co.waitOn.done;
                default: return false;
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.owner == owner) Finish(routine);
        }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.owner == owner && co.root == routine) Finish(co);
        }
        internal static void StopCoroutine(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.owner == owner && co.root.GetType().Name.StartsWith("<" + name + ">")) Finish(co);
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.owner == owner) Finish(co);
        }

        // ---------- Invoke ----------
        class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
            => invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method)
            => invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => invokes.Any(i => i.owner == owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.owner.destroyed) { invokes.Remove(e); continue; }
                if (Time.time < e.time - 1e-5f || !invokes.Contains(e)) continue;
                if (e.repeat > 0) e.time += e.repeat; else invokes.Remove(e);
                if (e.owner.go.activeInHierarchy) Send(e.owner, e.method, null);
            }
        }

        // ---------- posted callbacks ----------
        /// <summary>Runs an action at the start of a later frame's update, as network replies arrive.</summary>
        public static void Post(Action action, int frames = 1) => posted.Add((Time.frameCount + Math.Max(1, frames), action));

        // ---------- the frame ----------
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void RunSeconds(float seconds) => RunFrames(Math.Max(1, (int)Math.Round(seconds / FrameTime)));

        /// <summary>Runs frames until the condition holds or the time (game seconds) runs out; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            int frames = (int)(maxSeconds / FrameTime);
            for (int i = 0; i < frames; i++) { if (condition()) return true; Frame(); }
            return condition();
        }

        public static void Frame()
        {
            inFrame = true;
            try
            {
                Time.BeginFrame(FrameTime);
                RunStarts();
                fixedAccumulator += Time.deltaTime;
                while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.BeginFixedStep();
                    ForEachBehaviour("FixedUpdate");
                    Safe(() => PhysicsStep());
                    ResumeCoroutines(co => co.wait == CoroutineWait.Fixed);
                    Time.EndFixedStep();
                }
                RunStarts();
                // Animators advance here, ahead of Update and its coroutines, whereas Unity runs
                // its internal animation update after those and just before LateUpdate.
                BeforeUpdate();
                foreach (var p in posted.ToArray())
                    if (p.frame <= Time.frameCount) { posted.Remove(p); Safe(p.action); }
                ForEachBehaviour("Update");
                RunInvokes();
                ResumeCoroutines(DueInUpdate);
                if (Ticked != null) Safe(Ticked);
                ForEachBehaviour("LateUpdate");
                ResumeCoroutines(co => co.wait == CoroutineWait.EndOfFrame);
                foreach (var d in destroyTimers.ToArray())
                    if (d.time <= Time.time + 1e-5f) { destroyTimers.Remove(d); QueueDestroy(d.obj); }
                while (destroyQueue.Count > 0)
                {
                    Object[] batch = destroyQueue.ToArray();
                    destroyQueue.Clear();
                    foreach (Object o in batch) Safe(() => DestroyNow(o));
                }
                allComponents.RemoveAll(c => c.destroyed);
                behaviours.RemoveAll(c => c.destroyed);
                Input.EndFrame();
            }
            finally { inFrame = false; }
            SceneManagement.SceneManager.ProcessPendingLoad();
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started) continue;
                    if (!mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Send(mb, "Start", null);
                }
            }
        }

        static void ForEachBehaviour(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Send(mb, message, null);
        }

        /// <summary>Destroys every object and clears the engine and every stand-in, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject r in roots.ToArray()) Safe(() => DestroyNow(r));
            roots.Clear(); allComponents.Clear(); behaviours.Clear(); pending.Clear(); startQueue.Clear();
            coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); destroyTimers.Clear(); posted.Clear();
            Exceptions.Clear();
            loading = 0; fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Debug.unityLogger.logEnabled = true;
            SceneManagement.SceneManager.ResetState();
            Resetting?.Invoke();
        }
    }

    internal enum CoroutineWait { None, NextFrame, Seconds, EndOfFrame, Fixed, Condition, Routine }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int frame;
        internal float until;
        internal Func<bool> condition;
        internal Coroutine waitOn;
        internal CoroutineWait wait;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : YieldInstruction, IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        float until = -1;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            // The wait is measured with Time.unscaledTime, while Unity's own class reads
            // Time.realtimeSinceStartup.
            get { if (until < 0) until = Time.unscaledTime + waitTime; if (Time.unscaledTime >= until - 1e-5f) { until = -1; return false; } return true; }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }
}
