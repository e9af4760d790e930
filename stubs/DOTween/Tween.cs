// Stand-in for DOTween (DG.Tweening): the tween engine (Tween, Tweener, Sequence, easing), driven once a frame by the engine stand-in's loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// This stub's Ease has no Flash eases, which DOTween's Ease enum includes.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8, W = 16 }

    /// <summary>A tween's timeline: delay, then its loops. Values move only when the loop (or the owning Sequence) drives it.</summary>
    public abstract class Tween
    {
        internal const float Eps = 1e-4f;
        public object target;
        internal GameObject link;
        internal float duration, delay, delayElapsed, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool unscaled, relative, active = true, started, complete;
        internal Sequence parent;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal bool TargetGone => target is UnityEngine.Object o && o == null || link is object && link == null;

        protected abstract void Startup();
        protected abstract void Apply(int loop, float local);

        /// <summary>One frame of a tween the loop drives (not nested): the delay, then the timeline; killed once complete or its target is destroyed.</summary>
        internal void Tick(float dt)
        {
            if (TargetGone) { DoKill(); return; }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay - Eps) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            Goto(position + dt);
            // A completed tween is always killed here: the stub has no SetAutoKill, which in
            // DOTween can keep a finished tween alive to be replayed or rewound.
            if (complete) DoKill();
        }

        /// <summary>Sets the timeline to t seconds after the delay (all loops), starting the tween first if needed.</summary>
        internal void Goto(float t)
        {
            if (!active) return;
            if (!started)
            {
                started = true;
                try { Startup(); }
                catch (Exception e) { Engine.LogException(e, target as UnityEngine.Object); Root.DoKill(); return; }
                Call(onStart);
                if (!active) return;
            }
            float full = FullDuration;
            if (t >= full - Eps) t = full;
            position = t = Math.Max(0f, t);
            int loop = duration > 0 ? (int)(t / duration) : 0;
            float local = duration > 0 ? t - loop * duration : 0f;
            if (t >= full) { loop = Math.Max(0, loops - 1); local = duration; }
            Apply(loop, local);
            if (!active) return;
            Call(onUpdate);
            if (t < full) complete = false;
            else if (!complete) { complete = true; Call(onComplete); }
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            TweenManager.Remove(this);
            (this as Sequence)?.KillNested();
            Call(onKill);
        }

        internal Tween Root { get { Tween t = this; while (t.parent != null) t = t.parent; return t; } }

        internal float Eased(float f) => curve != null ? curve.Evaluate(f) : Easing.Evaluate(ease, f);

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); } catch (Exception e) { Engine.LogException(e); }
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void MakeFrom();
    }

    /// <summary>A tween of one value through a getter and a setter.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        internal T startValue, endValue;
        internal Func<T, T> endFromStart;
        bool hasStart;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
            TweenManager.Add(this);
        }
        internal TweenerCore<T> StartingAt(T start) { startValue = start; hasStart = true; return this; }

        protected override void Startup()
        {
            if (!hasStart) startValue = getter();
            hasStart = true;
            if (endFromStart != null) endValue = endFromStart(startValue);
            else if (relative) endValue = Ops<T>.Add(startValue, endValue);
        }

        internal override void MakeFrom()
        {
            T from = relative ? Ops<T>.Add(getter(), endValue) : endValue;
            endValue = getter();
            relative = false;
            StartingAt(from);
            Set(from);
        }

        protected override void Apply(int loop, float local)
        {
            if (TargetGone) { Root.DoKill(); return; }
            float f = duration > 0 ? local / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1f - f;
            Set(Ops<T>.Lerp(startValue, endValue, (loopType == LoopType.Incremental ? loop : 0) + Eased(f)));
        }

        void Set(T value)
        {
            try { setter(value); }
            catch (Exception e) { Engine.LogException(e, target as UnityEngine.Object); Root.DoKill(); }
        }
    }

    /// <summary>Lerp (unclamped, so overshooting eases and incremental loops work) and addition per tweened type.</summary>
    static class Ops<T>
    {
        public static readonly Func<T, T, float, T> Lerp;
        public static readonly Func<T, T, T> Add;
        static Ops()
        {
            object l = null, a = null;
            Type t = typeof(T);
            // Only float, int, Vector2, Vector3, Color and Quaternion can be tweened in this stub,
            // while DOTween also tweens other types such as Rect and string.
            if (t == typeof(float)) { l = (Func<float, float, float, float>)((x, y, k) => x + (y - x) * k); a = (Func<float, float, float>)((x, y) => x + y); }
            else if (t == typeof(int)) { l = (Func<int, int, float, int>)((x, y, k) => (int)Math.Round(x + (y - x) * k)); a = (Func<int, int, int>)((x, y) => x + y); }
            else if (t == typeof(Vector2)) { l = (Func<Vector2, Vector2, float, Vector2>)((x, y, k) => x + (y - x) * k); a = (Func<Vector2, Vector2, Vector2>)((x, y) => x + y); }
            else if (t == typeof(Vector3)) { l = (Func<Vector3, Vector3, float, Vector3>)Vector3.LerpUnclamped; a = (Func<Vector3, Vector3, Vector3>)((x, y) => x + y); }
            else if (t == typeof(Color)) { l = (Func<Color, Color, float, Color>)((x, y, k) => x + (y + x * -1f) * k); a = (Func<Color, Color, Color>)((x, y) => x + y); }
            else if (t == typeof(Quaternion)) { l = (Func<Quaternion, Quaternion, float, Quaternion>)Quaternion.SlerpUnclamped; a = (Func<Quaternion, Quaternion, Quaternion>)((x, y) => x * y); }
            Lerp = (Func<T, T, float, T>)l;
            Add = (Func<T, T, T>)a;
        }
    }

    /// <summary>Tweens and callbacks on one timeline; nested tweens are driven by it and start (read their start values) when first reached.</summary>
    public sealed class Sequence : Tween
    {
        List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        float lastStart, prevPos = -1f;
        int lastLoop;

        internal Sequence() { ease = Ease.Linear; TweenManager.Add(this); }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastStart, t);
        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this) return this;
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            TweenManager.Remove(t);
            items.Add((atPosition, t, null));
            lastStart = atPosition;
            duration = Math.Max(duration, atPosition + t.delay + t.FullDuration);
            return this;
        }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence PrependInterval(float interval)
        {
            items = items.Select(i => (i.at + interval, i.tween, i.callback)).ToList();
            lastStart += interval;
            duration += interval;
            return this;
        }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);
        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (callback == null) return this;
            items.Add((atPosition, null, callback));
            duration = Math.Max(duration, atPosition);
            return this;
        }

        protected override void Startup() { items = items.OrderBy(i => i.at).ToList(); }

        protected override void Apply(int loop, float local)
        {
            float p = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - local : local;
            if (duration > 0) p = duration * Eased(p / duration);
            if (loop != lastLoop)
            {
                lastLoop = loop;
                if (loopType != LoopType.Yoyo)
                {
                    prevPos = -1f;
                    foreach (var i in Enumerable.Reverse(items)) if (i.tween != null && i.tween.started) i.tween.Goto(0f);
                }
            }
            bool backward = p < prevPos;
            foreach (var (at, tween, callback) in (backward ? Enumerable.Reverse(items) : items).ToList())
            {
                if (!active) return;
                if (tween != null)
                {
                    float lt = p - at - tween.delay;
                    if (tween.started ? Math.Max(0f, Math.Min(lt, tween.FullDuration)) == tween.position : lt < 0) continue;
                    if (tween.TargetGone) { Root.DoKill(); return; }
                    tween.Goto(lt);
                }
                else if (!backward && at <= p + Eps && at > prevPos + Eps) Call(callback);
            }
            prevPos = p;
        }

        internal void KillNested() { foreach (var i in items) if (i.tween != null) { i.tween.active = false; (i.tween as Sequence)?.KillNested(); } }
    }

    /// <summary>Every tween the loop drives: each frame (Engine.Ticked, after the coroutines) the tweens that existed when it began advance by the frame's time.</summary>
    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.Ticked += Tick;
            Engine.Resetting += () => { foreach (Tween t in tweens) t.active = false; tweens.Clear(); };
        }

        internal static void Ensure() { }
        internal static void Add(Tween t) => tweens.Add(t);
        internal static void Remove(Tween t) => tweens.Remove(t);
        internal static List<Tween> All => tweens;

        static void Tick()
        {
            foreach (Tween t in tweens.ToArray())
                if (t.active && t.parent == null) t.Tick(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
        }
    }

    static class Easing
    {
        /// <summary>The eases come in threes (In, Out, InOut) per family; Out and InOut are built from In by mirroring.</summary>
        internal static float Evaluate(Ease e, float t)
        {
            if (e == Ease.Linear) return t;
            if (e == Ease.Unset) e = Ease.OutQuad;
            int family = ((int)e - 2) / 3, kind = ((int)e - 2) % 3;
            if (kind == 0) return In(family, t, false);
            if (kind == 1) return 1f - In(family, 1f - t, false);
            return t < 0.5f ? In(family, 2f * t, true) / 2f : 1f - In(family, 2f - 2f * t, true) / 2f;
        }

        static float In(int family, float t, bool inOut)
        {
            switch (family)
            {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 1: case 2: case 3: case 4: return (float)Math.Pow(t, family + 1);
                case 5: return t <= 0 ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case 7:
                    if (t <= 0 || t >= 1) return t;
                    float p = inOut ? 0.45f : 0.3f, s = p / 4f;
                    return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - s) * 2 * Math.PI / p));
                case 8:
                    float b = inOut ? 1.70158f * 1.525f : 1.70158f;
                    return t * t * ((b + 1) * t - b);
                default: return 1f - OutBounce(1f - t);
            }
        }

        static float OutBounce(float t)
        {
            const float k = 7.5625f, d = 2.75f;
            if (t < 1 / d) return k * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
            t -= 2.625f / d;
            return k * t * t + 0.984375f;
        }
    }
}
