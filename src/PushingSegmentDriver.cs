/*
 * Moves its balls forward and feeds new balls in at the path start while
 * LevelController.Instance.ShouldCreateNewBalls holds. The level-opening instance starts fast and
 * brakes to normal speed after initializingDuration. Instances built from existing balls start at
 * speed zero and speed up after restDuration.
 */
using UnityEngine;

public class PushingSegmentDriver : SegmentDriver
{
    public static readonly float normalSpeed = 0.8f;
    public static readonly float restDuration = 0.1f;
    public static readonly float accelerationRate = 1f;
    public static readonly float initializingSpeed = 12f;
    public static readonly float initializingDuration = 0.7f;
    public static readonly float decelerationRate = 12f;

    float speedCoefficient;
    bool initializeLevel;

    float speed;
    float time;

    public PushingSegmentDriver(float speedCoefficient)
    {
        initializeLevel = true;
        speed = initializingSpeed * speedCoefficient;
        this.speedCoefficient = speedCoefficient;

        CreateNewBall();
    }

    public PushingSegmentDriver(BallDriver firstBall, BallDriver lastBall, float speedCoefficient)
        : base(firstBall, lastBall)
    {
        this.speedCoefficient = speedCoefficient;
    }

    void CreateNewBall(float pathPosition = 0)
    {
        BallDriver ball = new BallDriver(pathPosition);
        ball.PutAfterElement(firstElement);

        LevelController.Instance.BallCreatedEvent(ball);
    }

    /// <summary>
    /// While balls are still being created, an emptied segment gets a fresh ball instead of being
    /// removed.
    /// </summary>
    void HandleSegmentEmpty()
    {
        if (LevelController.Instance.ShouldCreateNewBalls)
        {
            CreateNewBall();
        }
        else
        {
            RemoveSegment();
        }
    }

    public override void Update()
    {
        float targetSpeed = normalSpeed * speedCoefficient;

        // With coefficient 1, the opening segment runs at 12 units per second for 0.7 seconds,
        // then sheds 12 per second down to 0.8.
        if (!initializeLevel && time > restDuration && speed < targetSpeed)
        {
            speed = Mathf.Min(targetSpeed, speed + accelerationRate * Time.deltaTime);
        }
        else if (initializeLevel && time > initializingDuration && speed > targetSpeed)
        {
            speed = Mathf.Max(targetSpeed, speed - decelerationRate * Time.deltaTime);
        }

        UpdateBalls(speed * Time.deltaTime);

        // Fills the start with balls one width apart, each behind the current first ball, until
        // that ball is at most one width along.
        while (FirstBall.pathPosition > Ball.Width && LevelController.Instance.ShouldCreateNewBalls)
        {
            CreateNewBall(FirstBall.pathPosition - Ball.Width);
        }

        time += Time.deltaTime;

        // Handle exploded balls
        HandleFinishedExplosions(HandleSegmentEmpty);
    }
}
