/*
 * Moves a teeth obstacle back and forth between two path positions, reflecting at each end.
 */
using UnityEngine;

public class TeethObstacleDriver
{
    public TeethObstacleDriver(GameObject obj, float startPathPosition, float endPathPosition, float speed)
    {
        this.obj = obj;
        this.startPathPosition = startPathPosition;
        this.endPathPosition = endPathPosition;
        this.pathPosition = startPathPosition;
        this.speed = speed;
    }

    public float pathPosition;
    public float startPathPosition, endPathPosition;
    public float speed;

    public GameObject obj;

    float speedCoefficient = 1;

    public void Update()
    {
        pathPosition += speedCoefficient * speed * Time.deltaTime;

        // Overshoot is mirrored back inside the range: end 10 and position 10.3 give 9.7 and
        // reverse the direction.
        if (pathPosition < startPathPosition)
        {
            pathPosition = startPathPosition + (startPathPosition - pathPosition);
            speedCoefficient = 1;
        }

        if (pathPosition > endPathPosition)
        {
            pathPosition = endPathPosition - (pathPosition - endPathPosition);
            speedCoefficient = -1;
        }
    }
}
