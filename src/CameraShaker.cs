using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shakes the camera it sits on and always returns it to where it rested.
/// </summary>
public class CameraShaker : MonoBehaviour
{
    private Vector3 restPosition;
    private Tween shakeTween;

    private void Awake()
    {
        restPosition = transform.localPosition;
    }

    /// <summary>
    /// Random offsets that decay to zero over 0.3 s; strength 1 gives up to 0.1 units.
    /// </summary>
    public void Shake(float strength)
    {
        shakeTween?.Kill(true);
        var amplitude = 0.1f * strength;
        shakeTween = DOTween.To(x =>
            {
                transform.localPosition = restPosition + (Vector3)(Random.insideUnitCircle * amplitude * (1 - x));
            }, 0, 1, 0.3f)
            .OnKill(() =>
            {
                transform.localPosition = restPosition;
                shakeTween = null;
            });
    }
}
