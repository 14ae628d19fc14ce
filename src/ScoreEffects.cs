/*
 * Shows floating "+value" texts that fade out while rising one unit. The texts come from a pool of
 * twenty Text instances created in Start, and each one goes back to the pool when its animation
 * completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;

public class ScoreEffects : MonoBehaviour
{
    [SerializeField] private Text scoreEffectTextPrefab;

    private HashSet<Text> textPool = new HashSet<Text>();

    private void Start()
    {
        for (int i = 0; i < 20; i++)
        {
            var t = Instantiate(scoreEffectTextPrefab, transform);
            t.gameObject.SetActive(false);
            textPool.Add(t);
        }
    }

    public void ShowScoreEffect(int value, Vector2 position)
    {
        // When every pooled text is already in use, the effect is skipped instead of creating
        // another one.
        if (textPool.Count == 0) {
            return;
        }

        var text = textPool.First();
        textPool.Remove(text);

        text.text = $"+ {value}";
        text.color = text.color.WithAlpha(1);
        // The position is treated as world space and converted into this object's local space.
        text.transform.localPosition = transform.InverseTransformPoint(position);
        text.gameObject.SetActive(true);

        DOTween.Sequence()
            .Append(text.DOFade(0, 0.8f))
            .Insert(0, text.transform.DOMoveY(text.transform.position.y + 1, 0.8f))
            .OnComplete(() =>
            {
                text.gameObject.SetActive(false);
                textPool.Add(text);
            });
    }
}
