using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Multiplies named alpha channels into the object's SpriteRenderer or LineRenderer, on top of the
/// renderer's own alpha.
/// </summary>
public class AlphaSetter : MonoBehaviour
{
    private readonly Dictionary<string, float> channels = new Dictionary<string, float>();
    private SpriteRenderer spriteRenderer;
    private LineRenderer lineRenderer;
    private float startAlpha, endAlpha;
    private bool captured;

    private void Awake()
    {
        CaptureRenderer();
    }

    /// <summary>
    /// Runs once; the fader also reaches objects that were never active, so before their Awake.
    /// </summary>
    private void CaptureRenderer()
    {
        if (captured)
            return;
        captured = true;
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            startAlpha = endAlpha = spriteRenderer.color.a;
            return;
        }
        lineRenderer = GetComponent<LineRenderer>();
        startAlpha = lineRenderer.startColor.a;
        endAlpha = lineRenderer.endColor.a;
    }

    public void SetChannel(string channel, float alpha)
    {
        CaptureRenderer();
        channels[channel] = alpha;
        var product = 1f;
        foreach (var value in channels.Values)
            product *= value;

        // A renderer destroyed with the board of the previous load is skipped.
        if (spriteRenderer != null)
        {
            spriteRenderer.color = spriteRenderer.color.WithAlpha(startAlpha * product);
        }
        else if (lineRenderer != null)
        {
            lineRenderer.startColor = lineRenderer.startColor.WithAlpha(startAlpha * product);
            lineRenderer.endColor = lineRenderer.endColor.WithAlpha(endAlpha * product);
        }
    }
}
