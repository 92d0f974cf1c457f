// Stand-in for DOTween: real interpolation over the player's simulated time (scaled, or unscaled
// with SetUpdate(true)), easing, delays, loops (Restart, Yoyo, Incremental), relative values,
// punches and sequences; a tween ends at its target value, then calls OnComplete. Tweens whose
// target is destroyed are killed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's Flash eases and its INTERNAL_ values are absent from this stub's Ease.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InCirc, OutCirc, InOutCirc, InExpo, OutExpo, InOutExpo, InBack, OutBack, InOutBack, InElastic, OutElastic, InOutElastic, InBounce, OutBounce, InOutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed, delayElapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal bool relative, playing = true, started, killed, unscaled, autoKill = true, inSequence;
        internal TweenCallback onComplete, onStart, onUpdate;
        public object id;
        public bool IsActive() => !killed;
        public bool IsPlaying() => playing && !killed;
        /// <summary>
        /// Gives the length of one loop here; DOTween's Duration() counts all loops by default.
        /// </summary>
        public float Duration() => duration;

        /// <summary>Called when the tween starts (after its delay) to take its start values.</summary>
        internal abstract void Begin();
        /// <summary>Sets the value at eased position t (0..1) of loop number `loop`.</summary>
        internal abstract void Apply(float t, int loop);

        /// <summary>Advances the tween; true when it has completed.</summary>
        internal bool Advance(float dt)
        {
            if (killed) return true;
            if (target is UnityEngine.Object o && !o) { killed = true; return true; }
            if (!playing) return false;
            if (delayElapsed < delay) { delayElapsed += dt; if (delayElapsed < delay) return false; dt = delayElapsed - delay; }
            if (!started) { started = true; Begin(); onStart?.Invoke(); }
            elapsed += dt;
            while (true)
            {
                if (duration <= 0 || elapsed >= duration)
                {
                    Apply(Forward(completedLoops) ? 1 : 0, completedLoops);
                    if (loops >= 0 && completedLoops + 1 >= loops) { completedLoops++; onUpdate?.Invoke(); Complete(); return true; }
                    completedLoops++;
                    elapsed -= Math.Max(duration, 1e-6f);
                    if (duration <= 0) return false;
                    continue;
                }
                float p = elapsed / duration;
                Apply(Forward(completedLoops) ? p : 1 - p, completedLoops);
                onUpdate?.Invoke();
                return false;
            }
        }
        bool Forward(int loop) => loopType != LoopType.Yoyo || loop % 2 == 0;
        void Complete() { playing = false; if (autoKill) killed = true; onComplete?.Invoke(); }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f, PI = (float)Math.PI;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 4) / 2;
                case Ease.InQuint: return (float)Math.Pow(t, 5);
                case Ease.OutQuint: return 1 - (float)Math.Pow(1 - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16 * (float)Math.Pow(t, 5) : 1 - (float)Math.Pow(-2 * t + 2, 5) / 2;
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2 : ((float)Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2;
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return t == 0 || t == 1 ? t : t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.InBack: return (s + 1) * t * t * t - s * t * t;
                case Ease.OutBack: return 1 + (s + 1) * (float)Math.Pow(t - 1, 3) + s * (float)Math.Pow(t - 1, 2);
                case Ease.InOutBack: { float c = s * 1.525f; return t < 0.5f ? (float)(Math.Pow(2 * t, 2) * ((c + 1) * 2 * t - c)) / 2 : (float)(Math.Pow(2 * t - 2, 2) * ((c + 1) * (t * 2 - 2) + c) + 2) / 2; }
                case Ease.InElastic: return t == 0 || t == 1 ? t : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * (2 * PI / 3)));
                case Ease.OutElastic: return t == 0 || t == 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * PI / 3)) + 1);
                case Ease.InOutElastic: return t < 0.5f ? Evaluate(Ease.InElastic, t * 2) / 2 : 0.5f + Evaluate(Ease.OutElastic, t * 2 - 1) / 2;
                case Ease.InBounce: return 1 - Evaluate(Ease.OutBounce, 1 - t);
                case Ease.OutBounce:
                    {
                        const float n = 7.5625f, d = 2.75f;
                        if (t < 1 / d) return n * t * t;
                        if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                        t -= 2.625f / d; return n * t * t + 0.984375f;
                    }
                case Ease.InOutBounce: return t < 0.5f ? (1 - Evaluate(Ease.OutBounce, 1 - 2 * t)) / 2 : (1 + Evaluate(Ease.OutBounce, 2 * t - 1)) / 2;
                default: return t;
            }
        }
    }

    /// <summary>A tween of one value between its start (taken when it starts) and its end.</summary>
    public class Tweener : Tween
    {
        readonly Func<Vector4> getter;
        readonly Action<Vector4> setter;
        readonly Vector4 endValue;
        Vector4 start, end;
        internal Func<Vector4, Vector4, Vector4, float, Vector4> custom;

        internal Tweener(object target, Func<Vector4> getter, Action<Vector4> setter, Vector4 endValue, float duration)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
            DOTween.Add(this);
        }
        internal override void Begin()
        {
            start = getter();
            end = relative ? Add(start, endValue) : endValue;
        }
        internal override void Apply(float t, int loop)
        {
            float e = Evaluate(ease, t);
            Vector4 from = start, to = end;
            if (loopType == LoopType.Incremental && loop > 0)
            {
                var step = Sub(end, start);
                from = Add(start, Mul(step, loop)); to = Add(end, Mul(step, loop));
            }
            setter(custom != null ? custom(from, to, endValue, t) : Add(from, Mul(Sub(to, from), e)));
        }
        static Vector4 Add(Vector4 a, Vector4 b) => new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
        static Vector4 Sub(Vector4 a, Vector4 b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
        static Vector4 Mul(Vector4 a, float f) => new Vector4(a.x * f, a.y * f, a.z * f, a.w * f);
    }

    /// <summary>Tweens placed on a timeline (Append, Join, Insert) and run as one.</summary>
    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        readonly List<(float at, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();
        float lastStart;
        float position = -1;
        internal Sequence() { DOTween.Add(this); ease = Ease.Linear; }

        public Sequence Append(Tween t) { Place(duration, t); return this; }
        public Sequence Join(Tween t) { Place(lastStart, t); return this; }
        public Sequence Insert(float at, Tween t) { Place(at, t); return this; }
        public Sequence Prepend(Tween t)
        {
            float shift = Span(t);
            for (int i = 0; i < items.Count; i++) items[i] = (items[i].at + shift, items[i].tween);
            for (int i = 0; i < callbacks.Count; i++) callbacks[i] = (callbacks[i].at + shift, callbacks[i].callback);
            duration += shift;
            Place(0, t);
            return this;
        }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < items.Count; i++) items[i] = (items[i].at + interval, items[i].tween);
            duration += interval;
            return this;
        }
        public Sequence AppendCallback(TweenCallback callback) { callbacks.Add((duration, callback)); return this; }
        public Sequence InsertCallback(float at, TweenCallback callback) { callbacks.Add((at, callback)); duration = Math.Max(duration, at); return this; }

        static float Span(Tween t) => t.delay + (t.loops < 0 ? t.duration : t.duration * t.loops);
        void Place(float at, Tween t)
        {
            DOTween.Remove(t);
            t.inSequence = true;
            items.Add((at, t));
            lastStart = at;
            duration = Math.Max(duration, at + Span(t));
        }
        internal override void Begin() { position = -1; }
        /// <summary>Drives each placed tween to the sequence's time; callbacks fire as the time passes them.</summary>
        internal override void Apply(float t, int loop)
        {
            if (loop != currentLoop)
            {
                currentLoop = loop; position = -1;
                foreach (var (_, tween) in items) tween.Restart();
                consumed.Clear();
            }
            float now = Evaluate(ease, t) * duration;
            for (int i = 0; i < items.Count; i++)
            {
                var (at, tween) = items[i];
                float local = Math.Max(0, now - at), done = consumed.TryGetValue(i, out var c) ? c : 0;
                if (now >= at && local >= done) { tween.Advance(local - done); consumed[i] = local; }
            }
            foreach (var (at, cb) in callbacks.ToArray()) if (at > position && at <= now) cb();
            position = now;
        }
        readonly Dictionary<int, float> consumed = new Dictionary<int, float>();
        int currentLoop;
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static DOTween()
        {
            // Tweens advance only when Player raises Tick, and all of them are dropped without
            // callbacks when it raises Cleared; DOTween drives its tweens from its own per-frame
            // component.
            Player.Tick += Update;
            Player.Cleared += () => active.Clear();
        }
        public static Sequence Sequence() => new Sequence();
        internal static void Add(Tween t) => active.Add(t);
        internal static void Remove(Tween t) => active.Remove(t);
        static void Update()
        {
            foreach (var t in active.ToArray())
                if (t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime) && t.killed) active.Remove(t);
        }
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in active.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToArray())
            {
                if (complete) t.Advance(float.MaxValue / 4);
                t.killed = true; active.Remove(t); n++;
            }
            return n;
        }
        public static int Pause(object targetOrId) => Each(targetOrId, t => t.playing = false);
        public static int Play(object targetOrId) => Each(targetOrId, t => t.playing = true);
        /// <summary>
        /// complete is ignored in this stub: tweens are killed where they stand and OnComplete
        /// never fires. DOTween first sends them to their end. This stub returns nothing, where
        /// DOTween returns the count.
        /// </summary>
        public static void KillAll(bool complete = false) { foreach (var t in active.ToArray()) { t.killed = true; } active.Clear(); }
        static int Each(object target, Action<Tween> a) { var list = active.Where(t => Equals(t.target, target) || Equals(t.id, target)).ToList(); list.ForEach(a); return list.Count; }
        /// <summary>A tween of anything through a getter and a setter.</summary>
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            new Tweener(null, () => new Vector4(getter(), 0, 0, 0), v => setter(v.x), new Vector4(endValue, 0, 0, 0), duration);
        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            new Tweener(null, () => ShortcutExtensions.V(getter()), v => setter(ShortcutExtensions.V3(v)), ShortcutExtensions.V(endValue), duration);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static void Kill(this Tween t, bool complete = false) { if (complete) t.Advance(float.MaxValue / 4); t.killed = true; DOTween.Remove(t); }
        public static void Complete(this Tween t) => t.Advance(float.MaxValue / 4);
        /// <summary>
        /// This stub does not rewind the target to its start value as DOTween does. The start is
        /// taken again from the target's current value when the tween next begins.
        /// </summary>
        public static void Restart(this Tween t) { t.elapsed = 0; t.delayElapsed = 0; t.completedLoops = 0; t.started = false; t.playing = true; }
        public static bool IsComplete(this Tween t) => t.loops >= 0 && t.completedLoops >= t.loops;
    }

    public static class ShortcutExtensions
    {
        internal static Vector4 V(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
        internal static Vector3 V3(Vector4 v) => new Vector3(v.x, v.y, v.z);
        static Tweener V3Tween(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) => new Tweener(target, () => V(get()), v => set(V3(v)), V(end), duration);

        /// <summary>
        /// snapping is ignored in this stub and in the other shortcuts that take it; with snapping
        /// true, DOTween rounds the values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) => V3Tween(t, () => t.position, v => t.position = v, end, duration);
        public static Tweener DOMoveX(this Transform t, float end, float duration, bool snapping = false) => Axis(t, () => t.position, v => t.position = v, 0, end, duration);
        public static Tweener DOMoveY(this Transform t, float end, float duration, bool snapping = false) => Axis(t, () => t.position, v => t.position = v, 1, end, duration);
        public static Tweener DOMoveZ(this Transform t, float end, float duration, bool snapping = false) => Axis(t, () => t.position, v => t.position = v, 2, end, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false) => V3Tween(t, () => t.localPosition, v => t.localPosition = v, end, duration);
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration, bool snapping = false) => Axis(t, () => t.localPosition, v => t.localPosition = v, 0, end, duration);
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration, bool snapping = false) => Axis(t, () => t.localPosition, v => t.localPosition = v, 1, end, duration);
        public static Tweener DOLocalMoveZ(this Transform t, float end, float duration, bool snapping = false) => Axis(t, () => t.localPosition, v => t.localPosition = v, 2, end, duration);
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) => V3Tween(t, () => t.localScale, v => t.localScale = v, end, duration);
        public static Tweener DOScale(this Transform t, float end, float duration) => DOScale(t, Vector3.one * end, duration);
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) => Rotation(t, () => t.eulerAngles, v => t.eulerAngles = v, end, duration, mode);
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) => Rotation(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, duration, mode);
        /// <summary>
        /// elasticity is ignored in this stub; in DOTween it sets how far the punch swings past the
        /// start when it bounces back.
        /// </summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) => Punch(t, () => t.localScale, v => t.localScale = v, punch, duration, vibrato, elasticity);
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) => Punch(t, () => t.localPosition, v => t.localPosition = v, punch, duration, vibrato, elasticity);
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) => Punch(t, () => t.localEulerAngles, v => t.localEulerAngles = v, punch, duration, vibrato, elasticity);
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration, bool snapping = false) =>
            new Tweener(t, () => new Vector4(t.anchoredPosition.x, t.anchoredPosition.y, 0, 0), v => t.anchoredPosition = new Vector2(v.x, v.y), new Vector4(end.x, end.y, 0, 0), duration);
        public static int DOKill(this Component c, bool complete = false) => DOTween.Kill(c, complete);
        public static int DOPause(this Component c) => DOTween.Pause(c);
        public static int DOPlay(this Component c) => DOTween.Play(c);
        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            new Tweener(g, () => new Vector4(g.color.a, 0, 0, 0), v => g.color = new Color(g.color.r, g.color.g, g.color.b, v.x), new Vector4(end, 0, 0, 0), duration);
        public static Tweener DOColor(this Graphic g, Color end, float duration) =>
            new Tweener(g, () => new Vector4(g.color.r, g.color.g, g.color.b, g.color.a), v => g.color = new Color(v.x, v.y, v.z, v.w), new Vector4(end.r, end.g, end.b, end.a), duration);
        public static Tweener DOFade(this CanvasGroup g, float end, float duration) =>
            new Tweener(g, () => new Vector4(g.alpha, 0, 0, 0), v => g.alpha = v.x, new Vector4(end, 0, 0, 0), duration);
        public static Tweener DOFade(this Material m, float end, float duration) =>
            new Tweener(m, () => new Vector4(m.color.a, 0, 0, 0), v => m.color = new Color(m.color.r, m.color.g, m.color.b, v.x), new Vector4(end, 0, 0, 0), duration);

        static Tweener Axis(Transform t, Func<Vector3> get, Action<Vector3> set, int axis, float end, float duration) =>
            new Tweener(t, () => new Vector4(get()[axis], 0, 0, 0), v => { var p = get(); p[axis] = v.x; set(p); }, new Vector4(end, 0, 0, 0), duration);

        /// <summary>Fast takes the shortest way to the end angles; the other modes turn by the whole difference.</summary>
        static Tweener Rotation(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, RotateMode mode)
        {
            var tw = V3Tween(t, get, set, end, duration);
            // In this stub, WorldAxisAdd and LocalAxisAdd tween the Euler angles straight to the
            // given values; DOTween adds them to the current rotation.
            if (mode == RotateMode.Fast)
                tw.custom = (from, to, endValue, p) =>
                {
                    float e = Tween.Evaluate(tw.ease, p);
                    return new Vector4(Mathf.LerpAngle(from.x, to.x, e), Mathf.LerpAngle(from.y, to.y, e), Mathf.LerpAngle(from.z, to.z, e), 0);
                };
            return tw;
        }

        /// <summary>Shakes around the start value by `punch`, dying out, and ends back at the start.</summary>
        static Tweener Punch(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            var tw = V3Tween(t, get, set, Vector3.zero, duration);
            tw.relative = true;
            tw.custom = (from, to, endValue, p) =>
            {
                if (p >= 1) return from;
                float wave = (float)Math.Sin(p * Math.PI * 2 * Math.Max(1, vibrato) / 2) * (1 - p);
                return new Vector4(from.x + punch.x * wave, from.y + punch.y * wave, from.z + punch.z * wave, 0);
            };
            return tw;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { public bool snapping; }
    public struct FloatOptions { public bool snapping; }
}
