// Stand-in for the DOTween package (DG.Tweening), written from its callers in src/: the members they call, as real tweens advanced each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>
    /// Only these eases exist here; DOTween's Ease enum has many more.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutCubic, OutQuint, InOutSine, InBack, OutBack }
    /// <summary>
    /// DOTween also has an Incremental loop type, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween or sequence. Plays on its own from the next frame unless it is put in a sequence.</summary>
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onComplete, onUpdate, onKill;
        internal Object target;
        internal bool hasTarget, killed;
        internal Sequence owner;
        internal double elapsed;

        protected Tween() => TweenManager.active.Add(this);

        /// <summary>Loops as played: a tween nested in a sequence plays an endless loop count once.</summary>
        internal int Loops => loops < 0 ? (owner != null ? 1 : -1) : Math.Max(loops, 1);
        internal double Full => Loops < 0 ? double.PositiveInfinity : (double)duration * Loops;
        internal bool TargetGone => hasTarget && target == null;

        /// <summary>Puts the tween where it is after <paramref name="total"/> seconds of play (loops included).</summary>
        internal abstract void Render(double total, bool callbacks);

        /// <summary>The loop a time falls in, and the eased-to-be fraction of that loop (yoyo loops mirrored).</summary>
        internal void Cycle(double total, out int loop, out float fraction)
        {
            int count = Loops;
            if (duration <= 0) { loop = Math.Max(count, 1) - 1; fraction = 1; }
            else
            {
                loop = (int)Math.Floor(total / duration);
                double inLoop = total - (double)loop * duration;
                if (count >= 0 && loop >= count) { loop = count - 1; inLoop = duration; }
                fraction = (float)(inLoop / duration);
            }
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) fraction = 1 - fraction;
        }

        internal void Advance(float dt)
        {
            if (TargetGone) { Die(); return; }
            elapsed = Math.Min(elapsed + dt, Full);
            bool done = elapsed >= Full;
            Render(elapsed, true);
            if (killed) return;
            Call(onUpdate);
            if (killed || !done) return;
            Call(onComplete);
            Die();
        }

        /// <summary>Kills the tween (OnKill runs); with <paramref name="complete"/> it is first sent to its end and OnComplete runs.
        /// A tween inside a sequence is controlled by its sequence only.</summary>
        public void Kill(bool complete = false)
        {
            if (killed || owner != null) return;
            if (complete && !TargetGone)
            {
                double end = Loops >= 0 ? Full : duration <= 0 ? 0 : (Math.Floor(elapsed / duration) + 1) * duration;
                Render(end, false);
                if (killed) return;
                Call(onComplete);
            }
            Die();
        }

        public bool IsActive() => !killed;

        internal virtual void Die()
        {
            if (killed) return;
            killed = true;
            TweenManager.active.Remove(this);
            Call(onKill);
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f;
            float u = t - 1f;
            switch (ease)
            {
                case Ease.OutQuad: return 1f - u * u;
                case Ease.OutCubic: return 1f + u * u * u;
                case Ease.OutQuint: return 1f + u * u * u * u * u;
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f + c3 * u * u * u + c1 * u * u;
                default: return t;
            }
        }
    }

    /// <summary>A tween of one value (held as its float components) from a start, read when it first plays, to an end.</summary>
    public class Tweener : Tween
    {
        readonly Func<float[]> get;
        readonly Action<float[]> set;
        readonly bool angles;
        float[] start, end;
        bool started;

        internal Tweener(Object target, bool hasTarget, float duration, float[] end, Func<float[]> get, Action<float[]> set, bool angles = false)
        {
            this.target = target; this.hasTarget = hasTarget; this.duration = duration;
            this.end = end; this.get = get; this.set = set; this.angles = angles;
            ease = Ease.OutQuad;
        }

        /// <summary>Plays from the target's current value to the given end, which the target takes at once.</summary>
        public Tweener From()
        {
            if (TargetGone || started) return this;
            var now = get();
            start = end; end = now; started = true;
            set(start);
            return this;
        }

        /// <summary>Plays from the given value (every component) to the end; the target takes it at once.</summary>
        public Tweener From(float fromValue)
        {
            if (TargetGone || started) return this;
            start = new float[end.Length];
            Array.Fill(start, fromValue);
            started = true;
            set(start);
            return this;
        }

        internal override void Render(double total, bool callbacks)
        {
            try
            {
                if (!started)
                {
                    start = get(); started = true;
                    if (angles) for (int i = 0; i < end.Length; i++) end[i] = start[i] + Mathf.Repeat(end[i] - start[i] + 180f, 360f) - 180f;
                }
                Cycle(total, out _, out float fraction);
                float e = Evaluate(ease, fraction);
                var value = new float[end.Length];
                for (int i = 0; i < value.Length; i++) value[i] = start[i] + (end[i] - start[i]) * e;
                set(value);
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween's target failed (" + e.Message + "); the tween is killed");
                if (owner == null) Die(); else killed = true;
            }
        }
    }

    /// <summary>Tweens, callbacks and intervals on one timeline. Its ease, if set, eases the whole timeline.</summary>
    public sealed class Sequence : Tween
    {
        struct Item { public float at, length; public Tween tween; public TweenCallback callback; }
        readonly List<Item> items = new List<Item>();
        float lastStart, lastPos = -1f;
        int loop;

        internal Sequence() => ease = Ease.Linear;

        Sequence Add(float at, Tween t)
        {
            if (t == null || t.killed || t.owner != null || t == this) return this;
            TweenManager.active.Remove(t);
            t.owner = this;
            float length = (float)t.Full;
            items.Add(new Item { at = at, length = length, tween = t });
            lastStart = at;
            duration = Math.Max(duration, at + length);
            return this;
        }

        public Sequence Append(Tween t) => Add(duration, t);
        public Sequence Join(Tween t) => Add(lastStart, t);
        public Sequence Insert(float atPosition, Tween t) => Add(atPosition, t);
        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { at = duration, callback = callback });
            lastStart = duration;
            return this;
        }
        public Sequence AppendInterval(float interval)
        {
            lastStart = duration;
            duration += interval;
            return this;
        }

        internal override void Render(double total, bool callbacks)
        {
            Cycle(total, out int k, out float fraction);
            float pos = Mathf.Clamp01(Evaluate(ease, fraction)) * duration;
            if (k < loop) { MoveTo(0, false); lastPos = -1f; loop = 0; }
            while (loop < k && !killed)
            {
                bool backwards = loopType == LoopType.Yoyo && (loop & 1) == 1;
                MoveTo(backwards ? 0 : duration, callbacks);
                loop++;
                if (loopType == LoopType.Restart) { MoveTo(0, false); lastPos = -1f; }
            }
            if (!killed) MoveTo(pos, callbacks);
        }

        // Moves the timeline from lastPos (-1: not begun this loop) to pos: the tweens it crosses are rendered
        // (in order going forward, in reverse going back) and the callbacks it crosses are called.
        void MoveTo(float pos, bool callbacks)
        {
            float from = lastPos;
            lastPos = pos;
            var list = items.ToArray();
            bool forward = pos >= from;
            for (int n = 0; n < list.Length && !killed; n++)
            {
                var item = list[forward ? n : list.Length - 1 - n];
                float end = item.at + item.length;
                if (item.callback != null)
                {
                    bool crossed = forward ? item.at > from && item.at <= pos : item.at >= pos && item.at < from;
                    if (callbacks && crossed) Call(item.callback);
                }
                else if (forward ? item.at <= pos && end > from : item.at < from && end >= pos)
                    Child(item, pos - item.at, callbacks);
            }
        }

        void Child(Item item, float local, bool callbacks)
        {
            var t = item.tween;
            if (t.killed || t.TargetGone) return;
            double now = Math.Clamp(local, 0, item.length);
            double before = t.elapsed;
            t.Render(now, callbacks);
            t.elapsed = now;
            if (!callbacks || t.killed) return;
            Call(t.onUpdate);
            if (before < item.length && now >= item.length) Call(t.onComplete);
        }

        internal override void Die()
        {
            if (killed) return;
            base.Die();
            foreach (var item in items) item.tween?.Die();
        }
    }

    static class TweenManager
    {
        internal static readonly List<Tween> active = new List<Tween>();

        static TweenManager()
        {
            Runtime.TweenTick += Tick;
            Runtime.TweenReset += () => { foreach (var t in active) t.killed = true; active.Clear(); };
        }

        static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (var t in active.ToArray())
                if (!t.killed && t.owner == null) t.Advance(dt);
        }

        internal static int Kill(Object target, bool complete)
        {
            int count = 0;
            foreach (var t in active.ToArray())
                if (!t.killed && t.owner == null && t.hasTarget && ReferenceEquals(t.target, target)) { t.Kill(complete); count++; }
            return count;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new Tweener(null, false, duration, new[] { endValue }, () => new[] { getter() }, v => setter(v[0]));
    }

    /// <summary>
    /// DelayedCall here counts scaled time (Time.deltaTime), whereas DOTween's DelayedCall ignores
    /// the time scale unless told otherwise.
    /// </summary>
    public static class DOVirtual
    {
        /// <summary>Calls back after the delay: a sequence of one interval whose completion is the call.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback) =>
            DOTween.Sequence().AppendInterval(delay).OnComplete(callback);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
    }

    /// <summary>The shortcuts on engine objects; each tween's target is the object it was called on.</summary>
    public static class ShortcutExtensions
    {
        static float[] V(Vector3 v) => new[] { v.x, v.y, v.z };
        static Vector3 V3(float[] a) => new Vector3(a[0], a[1], a[2]);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, true, duration, V(endValue), () => V(t.localScale), a => t.localScale = V3(a));
        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, true, duration, V(endValue), () => V(t.localPosition), a => t.localPosition = V3(a));
        /// <summary>Rotates each axis the short way round to the given local Euler angles.</summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, true, duration, V(endValue), () => V(t.localEulerAngles), a => t.localEulerAngles = V3(a), true);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            new Tweener(t, true, duration, new[] { endValue.x, endValue.y }, () => new[] { t.anchoredPosition.x, t.anchoredPosition.y },
                a => t.anchoredPosition = new Vector2(a[0], a[1]));
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration) =>
            new Tweener(t, true, duration, new[] { endValue }, () => new[] { t.anchoredPosition.x },
                a => t.anchoredPosition = new Vector2(a[0], t.anchoredPosition.y));
        /// <summary>With <paramref name="snapping"/> the value is rounded to whole units.</summary>
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            new Tweener(t, true, duration, new[] { endValue }, () => new[] { t.anchoredPosition.y },
                a => t.anchoredPosition = new Vector2(t.anchoredPosition.x, snapping ? MathF.Round(a[0]) : a[0]));

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            new Tweener(target, true, duration, new[] { endValue }, () => new[] { target.color.a },
                a => { var c = target.color; c.a = a[0]; target.color = c; });
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tweener(target, true, duration, new[] { endValue }, () => new[] { target.alpha }, a => target.alpha = a[0]);

        /// <summary>Kills the playing tweens whose target is this object (tweens inside sequences belong to their sequence).</summary>
        public static int DOKill(this Component target, bool complete = false) => TweenManager.Kill(target, complete);
    }
}
