/*
 * Fades every AlphaSetter under this object, inactive ones included, by writing a shared
 * "gameFader" channel over half a second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameFader : MonoBehaviour
{
    private Sequence Fade(float fromAlpha, float toAlpha, float duration, Ease ease)
    {
        // Filled by the sequence's first callback, so children are collected when the fade plays
        // rather than when it is built.
        AlphaSetter[] alphaSetters = null;

        return DOTween.Sequence()
            .AppendCallback(() => alphaSetters = GetComponentsInChildren<AlphaSetter>(true))
            .Append(DOTween.To(x =>
            {
                foreach (var alphaSetter in alphaSetters)
                {
                    alphaSetter.SetChannel("gameFader", x);
                }
            }, fromAlpha, toAlpha, duration).SetEase(ease));
    }

    public Sequence FadeOut()
    {
        return Fade(1f, 0f, 0.5f, Ease.OutCubic);
    }
    
    public Sequence FadeIn()
    {
        return Fade(0f, 1f, 0.5f, Ease.InCubic);
    }
}
