/*
 * Base for the pieces a path's ball chain is split into. Each segment owns a doubly linked ball
 * list between two NullSegmentElement sentinels and is itself a node in a list of segments.
 * Subclasses choose the per-frame move and call UpdateBalls, which also finishes insertions and
 * dispatches matches, colour abilities and bombs. They then call HandleFinishedExplosions, which
 * cuts out exploded runs, splits off the balls after them as a new stationary segment and passes
 * on a higher chain multiplier. Removing or switching a segment relinks only its neighbours and
 * sets IsRemoved.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SegmentDriver
{
    public SegmentDriver previousSegment = null;
    public SegmentDriver nextSegment = null;

    // Doubly-linked List
    public SegmentElement firstElement;
    public SegmentElement lastElement;

    public bool IsRemoved = false;

    /// <summary>
    /// An empty segment is two sentinels linked to each other, with FirstBall and LastBall both
    /// null.
    /// </summary>
    protected SegmentDriver()
    {
        firstElement = new NullSegmentElement();
        lastElement = new NullSegmentElement();
        firstElement.next = lastElement;
        lastElement.previous = firstElement;
    }

    /// <summary>
    /// Wraps an existing run in new sentinels. Only the run's outer links are overwritten; the old
    /// neighbours keep pointing into it until they are relinked.
    /// </summary>
    protected SegmentDriver(BallDriver firstBall, BallDriver lastBall)
        : this()
    {
        firstElement.next = firstBall;
        firstBall.previous = firstElement;
        lastElement.previous = lastBall;
        lastBall.next = lastElement;
    }

    public virtual void Update() {}

    public BallDriver FirstBall
    {
        get
        {
            if (firstElement.next is BallDriver ball)
            {
                return ball;
            }
            return null;
        }
    }

    public BallDriver LastBall
    {
        get
        {
            if (lastElement.previous is BallDriver ball)
            {
                return ball;
            }
            return null;
        }
    }

    // doubly-linked list

    public void PutAfterSegment(SegmentDriver otherSegment)
    {
        previousSegment = otherSegment;
        nextSegment = otherSegment.nextSegment;

        previousSegment.nextSegment = this;
        if (nextSegment != null)
        {
            nextSegment.previousSegment = this;
        }
    }

    /// <summary>
    /// Leaves this segment's own links set so a caller walking the chain can continue past it.
    /// previousSegment must exist, so the head sentinel cannot be removed this way.
    /// </summary>
    public void RemoveSegment()
    {
        previousSegment.nextSegment = nextSegment;
        if (nextSegment != null)
        {
            nextSegment.previousSegment = previousSegment;
        }
        IsRemoved = true;
    }

    /// <summary>
    /// Puts newSegment in this place without touching any balls; newSegment must already hold them.
    /// </summary>
    public void SwitchToSegment(SegmentDriver newSegment)
    {
        previousSegment.nextSegment = newSegment;
        newSegment.previousSegment = previousSegment;
        if (nextSegment != null)
        {
            nextSegment.previousSegment = newSegment;
            newSegment.nextSegment = nextSegment;
        }
        IsRemoved = true;
    }

    // balls

    public void UpdateBalls(float moveLength)
    {
        float remainingMoveLength = moveLength;

        foreach (BallDriver ball in GetBalls())
        {
            if (ball.isInserting)
            {
                float timeAfterInsertion = Time.deltaTime;
                bool didInsert = false;

                // The last step is clamped so insertion ends at exactly full width. Progress is
                // then set to 2, and the ball's type selects a colour match, the colour ability or
                // a bomb.
                float remainingInsertionTime = (1 - ball.insertionProgress) * BallDriver.insertionDuration;
                if (remainingInsertionTime < Time.deltaTime)
                {
                    timeAfterInsertion = remainingInsertionTime;
                    didInsert = true;
                }

                ball.pathPosition += remainingMoveLength + timeAfterInsertion * BallDriver.insertionSpeed * 0.5f;
                ball.insertionProgress += timeAfterInsertion / BallDriver.insertionDuration;
                remainingMoveLength += timeAfterInsertion * BallDriver.insertionSpeed;

                if (didInsert)
                {
                    ball.insertionProgress = 2;

                    // initiate possibe explosion when insertion has finished
                    switch (ball.GetColor().type)
                    {
                        case BallType.Normal:
                            {
                                // 3 balls of same color
                                ball.StartExplosionIfColorMatches();
                                break;
                            }
                        case BallType.ColorAbility:
                            {
                                // color ability
                                ball.HandleColorAbilityBall();
                                break;
                            }
                        case BallType.BombAbility:
                            {
                                // bomb ability
                                HandleBombAbilityBall(ball);
                                break;
                            }
                    }
                }
            }
            else
            {
                ball.pathPosition += remainingMoveLength;
            }
        }
    }

    /// <summary>
    /// Positive when this segment's first ball overlaps the previous segment's last ball, using
    /// apparent widths. Balls at 5.0 and 5.8 with width 1 overlap by 0.2. Both segments must hold
    /// balls.
    /// </summary>
    public float GetOverlapWithPrevious()
    {
        float lastPosition = previousSegment.LastBall.pathPosition + previousSegment.LastBall.ApparentWidth * 0.5f;
        float firstPosition = FirstBall.pathPosition - FirstBall.ApparentWidth * 0.5f;
        float overlap = lastPosition - firstPosition;

        return overlap;
    }

    // explosions

    protected void HandleFinishedExplosions()
    {
        HandleFinishedExplosions(RemoveSegment);
    }

    /// <summary>
    /// Handles only the first finished run per call; later runs wait for later frames.
    /// </summary>
    protected void HandleFinishedExplosions(System.Action OnSegmentEmpty)
    {
        var finishedExplosionBalls = GetFirstFinishedExplosion();
        if (finishedExplosionBalls == null)
        {
            return;
        }

        var (firstBall, lastBall) = finishedExplosionBalls.Value;

        // remove exploded balls
        for (SegmentElement segmentElement = firstBall; segmentElement is BallDriver ball && segmentElement != lastBall.next; segmentElement = ball.next)
        {
            ball.RemoveBall();
        }

        // start chain explosions if balls are of the same color
        float explosionMultiplier = lastBall.explosionMultiplier + BallDriver.explosionMultiplierIncrement;

        // Balls after the run move to a new stationary segment right after this one. The run and
        // those balls are then cut off by linking the ball before the run to lastElement.
        if (lastBall.next is BallDriver insideFirstBall)
        {
            StationarySegmentDriver segment = new StationarySegmentDriver(insideFirstBall, LastBall, explosionMultiplier);
            segment.PutAfterSegment(this);
        }
        else
        {
            // push segment next to exploded balls explosionMultiplier
            if (nextSegment != null)
            {
                // stationaryBallDriver only
                if (nextSegment is StationarySegmentDriver stationarySegment)
                {
                    stationarySegment.SetExplosionMultiplierForOneUpdate(explosionMultiplier);
                }
            }
        }

        // get rid of exploded balls
        firstBall.previous.next = lastElement;
        lastElement.previous = firstBall.previous;

        // If nothing precedes the run either, the segment is empty and the callback decides what
        // happens.
        if (firstElement.next == lastElement)
        {
            OnSegmentEmpty();
        }
    }

    /// <summary>
    /// Returns the ends of the first run of exploded balls. The trailing sentinel ends any run, so
    /// null means there is none.
    /// </summary>
    private (BallDriver, BallDriver)? GetFirstFinishedExplosion()
    {
        BallDriver firstBall = null;
        BallDriver lastBall = null;

        foreach (SegmentElement elem in GetElems())
        {
            if (elem is BallDriver ball && ball.IsExploded)
            {
                if (firstBall == null)
                {
                    firstBall = ball;
                }
                lastBall = ball;
            }
            else if (firstBall != null)
            {
                return (firstBall, lastBall);
            }
        }
        return null;
    }

    /// <summary>
    /// Walks back to the head sentinel to reach every ball on the path, then explodes each ball
    /// within 2.3 path units of the bomb, the bomb included.
    /// </summary>
    private void HandleBombAbilityBall(BallDriver bombBall)
    {
        for (SegmentDriver segmentDriver = this; segmentDriver != null; segmentDriver = segmentDriver.previousSegment)
        {
            if (segmentDriver is NullSegmentDriver nullSegmentDriver)
            {
                foreach (BallDriver ball in nullSegmentDriver.levelPath.GetAllBalls())
                {
                    if (Mathf.Abs(ball.pathPosition - bombBall.pathPosition) < 2.3f)
                    {
                        ball.StartExploding();
                    }
                }
                break;
            }
        }

        Managers.SoundManager.PlayMatch3Clip();
    }

    // enumerate

    IEnumerable<SegmentElement> GetElems()
    {
        SegmentElement elem = firstElement;

        while (elem != null)
        {
            yield return elem;
            elem = elem.next;
        }
    }

    public IEnumerable<BallDriver> GetBalls()
    {
        foreach (SegmentElement elem in GetElems())
        {
            if (elem is BallDriver ball)
            {
                yield return ball;
            }
        }
    }
}
