// Stand-in for DOTween: the DOTween entry points, eases and the fluent settings.
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack }

    /// <summary>
    /// Only Restart exists in this stub, whereas DOTween also offers Yoyo and Incremental loops.
    /// </summary>
    public enum LoopType { Restart }

    public static class DOTween
    {
        /// <summary>
        /// This stub takes no settings and returns nothing, unlike DOTween's Init, which accepts
        /// recycling, safe-mode and log options and returns an object for chaining further
        /// settings.
        /// </summary>
        public static void Init() => TweenManager.EnsureRunner();

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float, float, NoOptions>(getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            new TweenerCore<Vector2, Vector2, NoOptions>(getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, NoOptions>(getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);

        // Virtual tween: feeds the setter values from startValue to endValue.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) =>
            To(() => startValue, setter, endValue, duration);

        // Changes only the alpha; red, green and blue are read back on every update and kept.
        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(getter, c => { Color cur = getter(); cur.a = c.a; setter(cur); },
                new Color(0, 0, 0, endValue), duration, (a, b, p) => new Color(a.r, a.g, a.b, a.a + (b.a - a.a) * p));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        // -1 loops forever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        // The blending itself is done by the caller's setter, which adds only the change since the last update.
        public static Tweener Blendable(this TweenerCore<Color, Color, ColorOptions> t) => t;
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        public static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f; // Back overshoot
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1; return t * t * t + 1;
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                default: return t * (2 - t); // OutQuad, also for Unset
            }
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions { }
    struct NoOptions { }
}
