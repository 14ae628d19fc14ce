/*
 * Carries a ball in flight with its direction and a shared flight speed.
 */
using UnityEngine;

public struct FiredBallData
{
    public Ball ball;
    public Vector2 direction;
    public static readonly float speed = 18;
}
