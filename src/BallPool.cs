using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses ball objects; a ball whose GameObject is inactive is free.
/// </summary>
public class BallPool : MonoBehaviour
{
    [SerializeField] private Ball ballPrefab;

    private readonly List<Ball> balls = new List<Ball>();

    public static BallPool Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void Initialize(int count)
    {
        for (int i = 0; i < count; i++)
            Create();
    }

    /// <summary>
    /// Hands out the first free ball, making another when all are in use.
    /// </summary>
    public Ball Get()
    {
        var ball = balls.Find(b => !b.gameObject.activeSelf);
        if (ball == null)
            ball = Create();
        ball.gameObject.SetActive(true);
        return ball;
    }

    private Ball Create()
    {
        var ball = Instantiate(ballPrefab, transform);
        ball.gameObject.SetActive(false);
        balls.Add(ball);
        return ball;
    }
}
