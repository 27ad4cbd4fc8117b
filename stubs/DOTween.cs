// DG.Tweening replacement (DOTween is served by no registry here): the tweens the game calls,
// worked out from its calls and played over the engine stand-in's frames on game time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only seven ease types exist here, and any type not matched in `Eased` falls through to the
    /// bounce curve. DOTween itself offers many more, such as `OutBack` and `InOutElastic`.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InQuart, InOutSine, OutBounce }

    public abstract class Tween
    {
        internal float duration, elapsed = -1;
        internal bool killed, complete;
        internal Ease ease = Ease.OutQuad;
        internal bool relative;
        internal Action onComplete;

        /// <summary>
        /// `Kill` takes no argument here and just stops the tween where it is. DOTween's
        /// `Kill(true)` first sends the tween to its end and completes it.
        /// </summary>
        public void Kill() => killed = true;

        /// <summary>Moves the tween to local time t (clamped to its duration); true once complete.</summary>
        internal bool Goto(float t)
        {
            if (killed || complete) return true;
            if (elapsed < 0) Begin();
            elapsed = Math.Min(t, duration);
            if (!Apply(duration <= 0 ? 1 : Eased(elapsed / duration))) { killed = true; return true; }
            if (elapsed < duration) return false;
            complete = true;
            onComplete?.Invoke();
            return true;
        }
        internal abstract void Begin();
        /// <summary>Sets the target's value for an eased fraction; false when the target is gone.</summary>
        internal abstract bool Apply(float fraction);

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.InOutQuad: return t < .5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.InOutSine: return (1 - (float)Math.Cos(Math.PI * t)) / 2;
                default:
                    const float n = 7.5625f, d = 2.75f;
                    if (t < 1 / d) return n * t * t;
                    if (t < 2 / d) { t -= 1.5f / d; return n * t * t + .75f; }
                    if (t < 2.5 / d) { t -= 2.25f / d; return n * t * t + .9375f; }
                    t -= 2.625f / d; return n * t * t + .984375f;
            }
        }
    }

    /// <summary>Tweens a Vector3 read and written through the target; single values use x.</summary>
    public sealed class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 endValue;
        readonly float jumpPower;
        readonly int jumps;
        Vector3 from, to;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, float jumpPower = 0, int jumps = 0)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.endValue = endValue;
            this.duration = duration; this.jumpPower = jumpPower; this.jumps = jumps;
            DOTween.Play(this);
        }

        internal override void Begin()
        {
            if (!target) return;
            from = getter();
            to = relative ? from + endValue : endValue;
        }

        internal override bool Apply(float f)
        {
            if (!target) return false;
            var value = Vector3.Lerp(from, to, f);
            if (jumps > 0)
            {
                // Each of the jumps is a parabola of jumpPower height; the last lands on the end point.
                float p = f * jumps - (float)Math.Floor(f * jumps);
                if (f < 1) value.y += jumpPower * 4 * p * (1 - p);
            }
            setter(value);
            return true;
        }
    }

    /// <summary>Append plays after everything already in the sequence; Join plays together with
    /// the last appended tween.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float lastAt;

        internal Sequence() => DOTween.Play(this);

        public Sequence Append(Tween t) => Insert(lastAt = duration, t);
        public Sequence Join(Tween t) => Insert(lastAt, t);

        Sequence Insert(float at, Tween t)
        {
            DOTween.Remove(t);
            items.Add((at, t));
            duration = Math.Max(duration, at + t.duration);
            return this;
        }

        internal override void Begin() { }

        internal override bool Apply(float f)
        {
            foreach (var (at, tween) in items)
                if (elapsed >= at) tween.Goto(elapsed - at);
            return true;
        }
    }

    public static class DOTween
    {
        static readonly List<(Tween tween, int frame)> playing = new List<(Tween, int)>();

        static DOTween() => Engine.Updated += Update;

        public static Sequence Sequence() => new Sequence();

        internal static void Play(Tween t) => playing.Add((t, Time.frameCount));
        internal static void Remove(Tween t) => playing.RemoveAll(p => p.tween == t);

        /// <summary>Tweens start on the frame after they are made and advance by each frame's time.</summary>
        static void Update()
        {
            foreach (var (tween, frame) in playing.ToList())
            {
                if (frame == Time.frameCount) continue;
                if (tween.Goto(Math.Max(tween.elapsed, 0) + Time.deltaTime)) Remove(tween);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Axis(Transform t, int axis, bool local, float end, float duration) =>
            new Tweener(t, () => new Vector3((local ? t.localPosition : t.position).Get(axis), 0, 0), v =>
            {
                var p = (local ? t.localPosition : t.position).With(axis, v.x);
                if (local) t.localPosition = p; else t.position = p;
            }, new Vector3(end, 0, 0), duration);
        static Tweener Scale(Transform t, int axis, float end, float duration) =>
            new Tweener(t, () => new Vector3(t.localScale.Get(axis), 0, 0), v => t.localScale = t.localScale.With(axis, v.x), new Vector3(end, 0, 0), duration);
        static Tweener Fade(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration) =>
            new Tweener(target, () => new Vector3(get(), 0, 0), v => set(v.x), new Vector3(end, 0, 0), duration);

        static float Get(this Vector3 v, int axis) => axis == 0 ? v.x : v.y;
        static Vector3 With(this Vector3 v, int axis, float value) { if (axis == 0) v.x = value; else v.y = value; return v; }

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) => new Tweener(t, () => t.position, v => t.position = v, end, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) => new Tweener(t, () => t.localPosition, v => t.localPosition = v, end, duration);
        public static Tweener DOMoveY(this Transform t, float end, float duration) => Axis(t, 1, false, end, duration);
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration) => Axis(t, 0, true, end, duration);
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration) => Axis(t, 1, true, end, duration);
        public static Tweener DOScaleX(this Transform t, float end, float duration) => Scale(t, 0, end, duration);
        public static Tweener DOScaleY(this Transform t, float end, float duration) => Scale(t, 1, end, duration);
        public static Tweener DOJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration) =>
            new Tweener(t, () => t.position, v => t.position = v, end, duration, jumpPower, numJumps);
        public static Tweener DOLocalJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration) =>
            new Tweener(t, () => t.localPosition, v => t.localPosition = v, end, duration, jumpPower, numJumps);
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration) =>
            new Tweener(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, duration);
        public static Tweener DOFade(this CanvasGroup g, float end, float duration) => Fade(g, () => g.alpha, a => g.alpha = a, end, duration);
        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            Fade(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), end, duration);
    }
}
