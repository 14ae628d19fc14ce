/*
 * A laser drawn between two endpoint markers that blinks on and off. Init places the endpoints,
 * turns both markers to face along the line, and gives the line renderer and the polygon collider
 * the same two points. Update then toggles the line renderer's object on a timer, and the timer
 * stops while the level is paused.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserObstacle : MonoBehaviour
{
    [SerializeField] private Transform start;
    [SerializeField] private Transform end;
    [SerializeField] private LineRenderer lineRenderer;
    [SerializeField] private CustomPolygonCollider lineCollider;

    private float timeInterval = 2f;
    private float time;

    public void Init(Vector2 startPosition, Vector2 endPosition, float timeInterval)
    {
        // Puts the obstacle at the parent's origin, pulled to z = -4, so the local endpoint
        // positions are relative to the parent.
        transform.localPosition = Vector3.zero.WithZ(-4f);
        start.localPosition = startPosition;
        end.localPosition = endPosition;

        var direction = endPosition - startPosition;
        // SignedAngle gives the angle from the laser direction to +x. Multiplying by Vector3.back
        // flips its sign around z, so the markers point along the line. For a direction of (0,1)
        // the angle is -90, which gives a z rotation of 90.
        var angle = Vector2.SignedAngle(direction, Vector2.right);
        start.localEulerAngles = Vector3.back * angle;
        end.localEulerAngles = Vector3.back * angle;

        lineRenderer.positionCount = 2;
        lineRenderer.SetPositions(new Vector3[] { startPosition, endPosition });

        lineCollider.SetPoints(new List<Vector2> { startPosition, endPosition });

        this.timeInterval = timeInterval;
    }

    private void Update()
    {
        if (LevelController.Instance.IsPaused)
            return;

        // One cycle lasts 2·timeInterval. The line stays on until time passes timeInterval, then
        // stays off until time passes 2·timeInterval, then the timer resets. With the default 2,
        // that is on for 0–2 s and off for 2–4 s.
        if (lineRenderer.gameObject.activeSelf)
        {
            if (time > timeInterval)
            {
                lineRenderer.gameObject.SetActive(false);
            }
        }
        else
        {
            if (time > timeInterval * 2)
            {
                lineRenderer.gameObject.SetActive(true);
                time = 0;
            }
        }

        // Time is only added after the checks and is skipped entirely while paused, so a pause
        // freezes the phase of the cycle.
        time += Time.deltaTime;
    }
}
