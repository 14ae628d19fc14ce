/*
 * Moves a run of balls backwards until it hits the segment behind it, absorbs that segment, and
 * checks for a colour match at the seam. After the first collision it slows down. After a delay
 * that grows with the chain multiplier, it becomes a stationary segment with a higher multiplier.
 */
using UnityEngine;

public class ReverseSegmentDriver : SegmentDriver
{

    static readonly float speedBeforeCollision = 5f;
    static readonly float speedAfterCollision = 3.5f;
    static readonly float durationAfterCollision = 0.18f;

    bool HasCollided => timeAfterCollision >= 0;

    float timeAfterCollision = -1;
    float explosionMultiplier = 1;

    public ReverseSegmentDriver(BallDriver firstBall, BallDriver lastBall, float explosionMultiplier)
        : base(firstBall, lastBall)
    {
        this.explosionMultiplier = explosionMultiplier;
    }

    public override void Update()
    {
        float speed = HasCollided ? speedAfterCollision : speedBeforeCollision;
        UpdateBalls(-speed * Time.deltaTime);

        HandleFinishedExplosions();

        if (!IsRemoved)
        {
            // when colliding foward-moving opponent
            float overlap;
            // Shifts the previous segment's balls back by the overlap so they touch, links them
            // ahead of this segment's balls, and removes that segment. The loop repeats in case
            // the next earlier segment now overlaps too.
            while (!(previousSegment is NullSegmentDriver) && (overlap = GetOverlapWithPrevious()) > 0)
            {
                foreach (BallDriver ball in previousSegment.GetBalls())
                {
                    ball.pathPosition -= overlap;
                }

                BallDriver secondBall = FirstBall;

                FirstBall.previous = previousSegment.LastBall;
                previousSegment.LastBall.next = FirstBall;

                previousSegment.FirstBall.previous = firstElement;
                firstElement.next = previousSegment.FirstBall;

                previousSegment.RemoveSegment();

                secondBall.StartExplosionIfColorMatches(explosionMultiplier);

                // player feedback
                if (!HasCollided)
                {
                    timeAfterCollision = 0;
                }
            }

            if (HasCollided)
            {
                // Counts earlier increments: multiplier 2 with increment 0.5 gives 2, so the wait
                // is 0.36 seconds. A multiplier of 1 switches on the frame after the collision.
                float chainLength = (explosionMultiplier - 1) / BallDriver.explosionMultiplierIncrement;
                if (timeAfterCollision > durationAfterCollision * chainLength)
                {
                    float newExplosionMultiplier = explosionMultiplier + BallDriver.explosionMultiplierIncrement;
                    SwitchToSegment(new StationarySegmentDriver(FirstBall, LastBall, newExplosionMultiplier));
                }

                timeAfterCollision += Time.deltaTime;
            }
        }
    }
}
