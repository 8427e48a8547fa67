// Stand-in for DOTween (DG.Tweening): value tweens advanced by the engine each frame, with delays, eases and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only two eases exist here; DOTween defines many more, such as Linear and OutBack.
    /// </summary>
    public enum Ease { InOutSine, OutQuad }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    /// <summary>A tween reads its start value when it starts, after its delay, and calls OnComplete once it reaches the end.</summary>
    public class Tween
    {
        internal float delay, elapsed, duration;
        internal bool started;
        internal Ease ease = DOTween.defaultEaseType;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;

        internal bool Advance(float dt)
        {
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return false;
                dt = -delay;
            }
            if (!started)
            {
                started = true;
                begin();
            }
            elapsed += dt;
            float t = duration <= 0 ? 1f : Math.Min(1f, elapsed / duration);
            apply(DOTween.Evaluate(ease, t));
            if (t < 1f) return false;
            var callback = onComplete;
            if (callback != null) UnityEngine.Engine.Invoke(() => callback());
            return true;
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        private static List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Init does nothing in this stub; DOTween's Init sets up the tween engine and returns a
        /// settings object.
        /// </summary>
        public static void Init() { }

        internal static void UpdateAll(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!tweens.Contains(t)) continue;
                bool finished = true;
                UnityEngine.Engine.Invoke(() => finished = t.Advance(dt));
                if (finished) tweens.Remove(t);
            }
        }

        internal static void Kill(Tween t) => tweens.Remove(t);

        internal static void Clear()
        {
            tweens = new List<Tween>();
            defaultEaseType = Ease.OutQuad;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            return ease == Ease.InOutSine ? -0.5f * ((float)Math.Cos(Math.PI * t) - 1f) : t * (2 - t);
        }

        private static Tweener Add<T>(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            var tw = new Tweener { duration = duration };
            tw.begin = () => start = getter();
            tw.apply = f => setter(lerp(start, end, f));
            tweens.Add(tw);
            return tw;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);

        public static Tweener To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration) =>
            Add(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Add(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Add(getter, setter, endValue, duration, (a, b, f) => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f));

        /// <summary>Tweens only the alpha of the colour.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            Add(() => getter().a, a => { var c = getter(); c.a = a; setter(c); }, endValue, duration, (a, b, f) => a + (b - a) * f);
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    }

    /// <summary>
    /// Kill takes no complete argument here; DOTween's Kill(bool complete = false) can instead jump
    /// the tween to its end and fire OnComplete.
    /// </summary>
    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is, without its OnComplete; a null tween is ignored.</summary>
        public static void Kill(this Tween t) { if (t != null) DOTween.Kill(t); }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration);

        /// <summary>
        /// DOTween's DOLocalMoveZ also takes an optional snapping flag that rounds values to whole
        /// numbers; this one has none.
        /// </summary>
        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.localPosition.z, z => { var p = target.localPosition; p.z = z; target.localPosition = p; }, endValue, duration);
    }
}
