using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A polyline through points given in the object's local space.
/// </summary>
public class CustomPolygonCollider : CustomCollider
{
    [SerializeField] private List<Vector2> points = new List<Vector2>();

    public void SetPoints(List<Vector2> points)
    {
        this.points = points;
    }

    /// <summary>
    /// Each segment with the moving ball's radius is a capsule: two end circles plus the band
    /// between the segment's offset lines; the earliest entry into any of them wins.
    /// </summary>
    public override bool CollidesWithStadium(Vector2 start, Vector2 direction, float length, float width, out ColliderHit hit)
    {
        hit = new ColliderHit { scalarPos = float.PositiveInfinity };
        var r = width / 2;
        for (int i = 1; i < points.Count; i++)
        {
            Vector2 a = ToBoard(points[i - 1]), b = ToBoard(points[i]);
            foreach (var end in new[] { a, b })
            {
                if (SweepCircle(start, direction, length, end, r, out var endHit) && endHit.scalarPos < hit.scalarPos)
                    hit = endHit;
            }

            var segmentLength = (b - a).magnitude;
            if (segmentLength < 1e-6f)
                continue;
            var u = (b - a) / segmentLength;
            var normal = new Vector2(-u.y, u.x);
            // Signed distance from the segment's line, and how fast it changes.
            var s = Vector2.Dot(start - a, normal);
            var v = Vector2.Dot(direction, normal);
            float t;
            if (Mathf.Abs(s) <= r)
                t = 0;
            else if (s * v < 0)
                t = (Mathf.Abs(s) - r) / Mathf.Abs(v);
            else
                continue;
            // The band counts only beside the segment; beyond its ends the circles decide.
            var along = Vector2.Dot(start + direction * t - a, u);
            if (t <= length && along >= 0 && along <= segmentLength && t < hit.scalarPos)
                hit.scalarPos = t;
        }
        return hit.scalarPos <= length;
    }
}
