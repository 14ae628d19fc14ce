using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;

#pragma warning disable 1591
namespace DG.Tweening
{
    /// <summary>
    /// Shortcut extensions that build colour tweens on a SpriteRenderer.
    /// </summary>
    public static class DOTweenModuleSprite
    {
        #region Shortcuts

        #region SpriteRenderer

        /// <summary>Tweens a SpriteRenderer's color to the given value.
        /// Also stores the SpriteRenderer as the tween's target so it can be used for filtered operations</summary>
        /// <param name="endValue">The end value to reach</param><param name="duration">The duration of the tween</param>
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            TweenerCore<Color, Color, ColorOptions> t = DOTween.To(() => target.color, x => target.color = x, endValue, duration);
            t.SetTarget(target);
            return t;
        }

        /// <summary>Tweens a SpriteRenderer's color alpha to the given value.
        /// Also stores the SpriteRenderer as the tween's target so it can be used for filtered operations</summary>
        /// <param name="endValue">The end value to reach (goes from 0 to 1)</param><param name="duration">The duration of the tween</param>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            // ToAlpha changes only the alpha channel and leaves red, green and blue as they are.
            TweenerCore<Color, Color, ColorOptions> t = DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration);
            t.SetTarget(target);
            return t;
        }

        /// <summary>Tweens a SpriteRenderer's color using the given gradient
        /// (NOTE 1: only uses the colors of the gradient, use DOFade to also tween the alpha)
        /// (NOTE 2: works in Unity 5.5 and later)</summary>
        /// <param name="gradient">The gradient to use</param><param name="duration">The duration of the tween</param>
        public static Sequence DOGradientColor(this SpriteRenderer target, Gradient gradient, float duration)
        {
            Sequence s = DOTween.Sequence();
            GradientColorKey[] colors = gradient.colorKeys;
            int len = colors.Length;
            for (int i = 0; i < len; ++i) {
                GradientColorKey c = colors[i];
                // A first key at time 0 is applied at once instead of becoming a zero-length
                // tween.
                if (i == 0 && c.time <= 0) {
                    // Set first color directly
                    target.color = c.color;
                    continue;
                }
                // Each step lasts the duration times the gap since the previous key. The last step
                // takes whatever time remains, so the total matches the duration despite rounding.
                // E.g. keys 0, 0.25, 1 over 2 s: the first is set directly, then 0.5 s, then 1.5
                // s.
                float colorDuration = i == len-1
                    ? duration - s.Duration(false) // Verifies that total duration is correct
                    : duration * (i == 0 ? c.time : c.time - colors[i - 1].time);
                // Linear easing keeps each segment evenly paced between keys.
                s.Append(target.DOColor(c.color, colorDuration).SetEase(Ease.Linear));
            }
            s.SetTarget(target);
            return s;
        }

        /// <summary>Tweens a SpriteRenderer's color to the given value,
        /// in a way that allows other DOBlendableColor tweens to work together on the same target,
        /// instead than fight each other as multiple DOColor would do.
        /// Also stores the SpriteRenderer as the tween's target so it can be used for filtered operations</summary>
        /// <param name="endValue">The value to tween to</param><param name="duration">The duration of the tween</param>
        public static Tweener DOBlendableColor(this SpriteRenderer target, Color endValue, float duration)
        {
            // endValue becomes the offset from the current colour, and the tween runs from zero
            // toward it.
            endValue = endValue - target.color;
            Color to = new Color(0, 0, 0, 0);
            // Each update adds only the change since the last update. This lets several blendable
            // tweens sum on one colour instead of overwriting it. E.g. red 0.2 to 1 is an offset
            // of 0.8; halfway, 0.4 has been added in total.
            return DOTween.To(() => to, x => {
                Color diff = x - to;
                to = x;
                target.color += diff;
            }, endValue, duration).Blendable().SetTarget(target);
        }

        #endregion

        #endregion
    }
}
