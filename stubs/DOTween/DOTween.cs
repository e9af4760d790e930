// Stand-in for DOTween (DG.Tweening): DOTween's static API, the tween settings and control extensions, and the Transform/RectTransform shortcuts.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>
        /// Here Init only runs the static setup that hooks tweens into the frame loop, and it
        /// returns nothing, whereas DOTween's Init returns an IDOTweenInit for chaining its
        /// settings.
        /// </summary>
        public static void Init() => TweenManager.Ensure();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => new TweenerCore<float>(getter, setter, endValue, duration);
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) => new TweenerCore<int>(getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) => new TweenerCore<Vector2>(getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => new TweenerCore<Vector3>(getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) => new TweenerCore<Color>(getter, setter, endValue, duration);
        /// <summary>A float from startValue to endValue, given only to the setter.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => new TweenerCore<float>(() => startValue, setter, endValue, duration).StartingAt(startValue);

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills every tween whose target is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            // Only targets are compared here, as this stub has no tween ids, whereas DOTween's
            // Kill also matches a tween's id.
            foreach (Tween t in TweenManager.All.ToArray())
                if (t.active && Equals(t.target, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }
        public static int KillAll(bool complete = false)
        {
            Tween[] all = TweenManager.All.ToArray();
            foreach (Tween t in all) t.Kill(complete);
            return all.Length;
        }

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
            => new TweenerCore<T>(getter, setter, endValue, duration) { target = target };
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) { t.ease = ease; t.curve = null; } return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { if (t != null) t.curve = animCurve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, t?.loopType ?? LoopType.Restart);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.started) return t;
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }
        /// <summary>isIndependentUpdate: the tween runs on unscaled time (Time.timeScale ignored).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.unscaled = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.started) t.relative = isRelative; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        /// <summary>Ties the tween's life to the object: it is killed once the object is destroyed.</summary>
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween { if (t != null) t.link = gameObject; return t; }
        /// <summary>Turns the tween around: the target jumps to the given end value now and tweens back to where it was.</summary>
        public static T From<T>(this T t) where T : Tweener { if (t != null && !t.started) t.MakeFrom(); return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good (first sending it to its end when complete is true); nested tweens are left to their Sequence.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (complete) t.Complete();
            t.DoKill();
        }
        /// <summary>Sends the tween to its end at once (its callbacks run); a tween the loop drives is then killed.</summary>
        public static void Complete(this Tween t)
        {
            if (t == null || !t.active || t.parent != null || t.loops < 0) return;
            t.delayElapsed = t.delay;
            t.Goto(t.FullDuration);
            if (t.complete) t.DoKill();
        }
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && !t.complete;
        /// <summary>For a coroutine: waits until the tween completes or is killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);

        sealed class TweenWait : CustomYieldInstruction
        {
            readonly Tween tween;
            public TweenWait(Tween t) { tween = t; }
            public override bool keepWaiting => tween != null && tween.active && !tween.complete;
        }
    }

    public static partial class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored by this and the other shortcuts here, whereas in
        /// DOTween passing true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.Make(target, () => target.localPosition.y, v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration);
        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.Make(target, () => target.localPosition.z, v => { Vector3 p = target.localPosition; p.z = v; target.localPosition = p; }, endValue, duration);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
            => DOTween.Make(target, () => target.localRotation, v => target.localRotation = v, Quaternion.Euler(endValue), duration);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => DOTween.Make(target, () => target.localScale.x, v => { Vector3 s = target.localScale; s.x = v; target.localScale = s; }, endValue, duration);
        public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
            => DOTween.Make(target, () => target.localScale.z, v => { Vector3 s = target.localScale; s.z = v; target.localScale = s; }, endValue, duration);

        /// <summary>Turns the transform to face towards; the end rotation is worked out when the tween starts. A constraint keeps only that axis turning.</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            var t = (TweenerCore<Quaternion>)DOTween.Make(target, () => target.rotation, v => target.rotation = v, Quaternion.identity, duration);
            t.endFromStart = start =>
            {
                Vector3 dir = towards - target.position;
                if (dir.sqrMagnitude < 1e-12f) return start;
                Vector3 e = Quaternion.LookRotation(dir, up ?? Vector3.up).eulerAngles, s = start.eulerAngles;
                if (axisConstraint == AxisConstraint.X) e = new Vector3(e.x, s.y, s.z);
                else if (axisConstraint == AxisConstraint.Y) e = new Vector3(s.x, e.y, s.z);
                else if (axisConstraint == AxisConstraint.Z) e = new Vector3(s.x, s.y, e.z);
                return Quaternion.Euler(e);
            };
            return t;
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => DOTween.Make(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration);
    }
}
