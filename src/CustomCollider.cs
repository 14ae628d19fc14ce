using UnityEngine;

/// <summary>
/// A circle collider tested in board space (the space of Ball.Position) against swept balls.
/// </summary>
public class CustomCollider : MonoBehaviour
{
    [SerializeField] private float radius;

    /// <summary>
    /// Whether a ball of diameter width, moving from start along the unit direction for length,
    /// touches this collider; scalarPos is the distance moved at the first touch.
    /// </summary>
    public virtual bool CollidesWithStadium(Vector2 start, Vector2 direction, float length, float width, out ColliderHit hit)
    {
        var scale = transform.lossyScale.x / GameController.Instance.gameScaler.lossyScale.x;
        return SweepCircle(start, direction, length, ToBoard(Vector2.zero), radius * scale + width / 2, out hit);
    }

    protected Vector2 ToBoard(Vector2 localPoint)
    {
        return GameController.Instance.gameScaler.InverseTransformPoint(transform.TransformPoint(localPoint));
    }

    /// <summary>
    /// Earliest t in [0, length] where |start + direction * t - center| <= r.
    /// </summary>
    protected static bool SweepCircle(Vector2 start, Vector2 direction, float length, Vector2 center, float r, out ColliderHit hit)
    {
        hit = new ColliderHit();
        var m = start - center;
        var c = m.sqrMagnitude - r * r;
        if (c <= 0)
            return true;
        var b = Vector2.Dot(m, direction);
        var discriminant = b * b - c;
        // Moving away, or the line misses the circle.
        if (b >= 0 || discriminant < 0)
            return false;
        hit.scalarPos = -b - Mathf.Sqrt(discriminant);
        return hit.scalarPos <= length;
    }
}
