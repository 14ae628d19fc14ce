/*
 * Drives the balls on one path as a chain of segment drivers headed by a NullSegmentDriver
 * sentinel, starting with a single pushing segment. After LevelDriver.initialDelay, each frame it
 * updates every segment in chain order and turns a stationary head segment into a pushing one. It
 * also raises level failure when balls run past the path end and moves the teeth obstacles. It
 * then maps each path position to a screen position by walking the path's line parts. After
 * failure it instead slides all balls forward at a fixed speed. Fired balls enter through
 * InsertFiredBall, which places them beside the ball they hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelPathDriver
{
    /// <summary>
    /// Path units per second at which all balls slide off once the level has failed.
    /// </summary>
    public static readonly float speedAfterFailure = 20;
    /// <summary>
    /// Balls within this distance of the path start are drawn partly spawned.
    /// </summary>
    public static readonly float spawnZoneLength = 0.3f;
    LevelPathData levelPathData;
    SegmentDriver nullSegment;

    List<TeethObstacleDriver> teethObstacles;
    /// <summary>
    /// Path position of the rearmost ball, read by GetRemainingPathPoints.
    /// </summary>
    float lastBallPathPosition;
    bool initialized;
    float time;

    /// <summary>
    /// The first PushingSegmentDriver creates a ball at position 0 in its own constructor. Teeth
    /// obstacles take their scene objects from the board result, keyed by their start obstacle.
    /// Positions are computed once here so balls are placed before the first Update.
    /// </summary>
    public LevelPathDriver(LevelPathData levelPathData, GameBoard.LoadLevelResult gameBoardResult)
    {
        this.levelPathData = levelPathData;
        this.nullSegment = new NullSegmentDriver(this);

        PushingSegmentDriver firstSegment = new PushingSegmentDriver(levelPathData.speedCoefficient);
        firstSegment.PutAfterSegment(nullSegment);

        // teethObstacles
        teethObstacles = new List<TeethObstacleDriver>();
        foreach ((PathObstacleData startObstacle, PathObstacleData endObstacle) in levelPathData.teethObstacleEdgePairs)
        {
            TeethObstacleDriver teethObstacle = new TeethObstacleDriver(
                gameBoardResult.teethObstacleObjs[startObstacle],
                startObstacle.pathPosition,
                endObstacle.pathPosition,
                startObstacle.teethSpeed);
            teethObstacles.Add(teethObstacle);
        }

        RecalculatePositions();
    }

    public void Update()
    {
        // The check runs before time advances, so movement starts on the first frame whose
        // starting time already exceeds the delay.
        if (time > LevelDriver.initialDelay && !initialized)
        {
            initialized = true;
        }
        time += Time.deltaTime;

        if (!initialized)
        {
            return;
        }

        if (LevelController.Instance.LevelFailed)
        {
            UpdateBallsAfterFailure();
        }
        else
        {
            SegmentDriver nullFirstSegment = nullSegment.nextSegment;
            // A stationary segment at the head only merges when something other than the sentinel
            // precedes it, so here it would never merge. It is replaced by a pushing segment over
            // the same balls.
            if (nullFirstSegment is StationarySegmentDriver firstSegment)
            {
                nullFirstSegment.SwitchToSegment(new PushingSegmentDriver(firstSegment.FirstBall, firstSegment.LastBall, levelPathData.speedCoefficient));
            }

            // update all balls and find last non-null Segment
            SegmentDriver lastSegment = nullSegment;
            // Segments may remove or replace themselves during Update but keep their own
            // nextSegment, so the walk goes on past them. A replacement made by SwitchToSegment is
            // skipped until the next frame.
            SegmentDriver segment = nullSegment;
            while (segment != null)
            {
                segment.Update();
                lastSegment = segment;
                segment = segment.nextSegment;
            }
            // The last segment visited may have removed itself. The walk steps back to the nearest
            // live segment, then forward over live successors, to find the real tail.
            if (lastSegment.IsRemoved)
            {
                while (lastSegment?.IsRemoved == true)
                {
                    lastSegment = lastSegment.previousSegment;
                }
                if (lastSegment != null && !lastSegment.IsRemoved)
                {
                    while (lastSegment.nextSegment?.IsRemoved == false)
                    {
                        lastSegment = lastSegment.nextSegment;
                    }
                }
            }

            if (lastSegment != null && !lastSegment.IsRemoved && lastSegment.LastBall != null)
            {
                // balls reached the end of the path
                if (lastSegment.LastBall.pathPosition > levelPathData.Length + 0.15f)
                {
                    bool gameOver = true;
                    // No failure is raised while the tail may still move back or lose balls: it is
                    // reversing, it is a stationary segment before its first update, or one of its
                    // balls is inserting or exploding.
                    if (lastSegment is ReverseSegmentDriver)
                    {
                        gameOver = false;
                    }
                    else if (lastSegment is StationarySegmentDriver stationarySegment && !stationarySegment.IsAfterFirstUpdate)
                    {
                        gameOver = false;
                    }
                    else
                    {
                        foreach (BallDriver ball in lastSegment.GetBalls())
                        {
                            if (ball.isInserting || ball.IsExploding)
                            {
                                gameOver = false;
                                break;
                            }
                        }
                    }
                    if (gameOver)
                    {
                        LevelController.Instance.LevelFailedEvent();
                    }
                }
            }
            // update last level ball
            if (lastSegment.LastBall != null) { lastBallPathPosition = lastSegment.LastBall.pathPosition; }
        }

        // teeth obstacles
        foreach (TeethObstacleDriver teethObstacle in teethObstacles)
        {
            teethObstacle.Update();
        }

        RecalculatePositions();
    }

    /// <summary>
    /// Samples the path in whole-unit steps from the rearmost ball to the end, e.g. 37.4, 38.4 and
    /// 39.4 for length 40. Each sample is turned into a screen position on the line part that
    /// contains it.
    /// </summary>
    public List<Vector2> GetRemainingPathPoints()
    {
        // Insert a new path point after last ball
        var positionsForNewPoints = new List<float>();
        for (float pos = lastBallPathPosition;
             pos <= levelPathData.Length;
             pos++)
        {
            positionsForNewPoints.Add(pos);
        }

        // Find pos in line parts
        var remainingPathPoints = new List<Vector2>();
        using (var pathPartsEnumerator = levelPathData.GetLineParts().GetEnumerator())
        {
            pathPartsEnumerator.MoveNext();
            foreach (float pathPoint in positionsForNewPoints)
            {
                (LevelLinePointData, LevelLinePointData) linePart = pathPartsEnumerator.Current;
                // Samples and line parts both ascend, so one enumerator only moves forward. A
                // sample beyond the last part stays on that part, and InverseLerp clamps it to the
                // part's end point.
                while (pathPoint > linePart.Item2.pathPosition && pathPartsEnumerator.MoveNext())
                {
                    linePart = pathPartsEnumerator.Current;
                }

                LevelLinePointData start = linePart.Item1;
                LevelLinePointData end = linePart.Item2;
                float lerpValue = Mathf.InverseLerp(start.pathPosition, end.pathPosition, pathPoint);
                Vector2 position = Vector2.Lerp(start.position, end.position, lerpValue);

                remainingPathPoints.Add(position);
            }
        }

        return remainingPathPoints;
    }

    /// <summary>
    /// Cancels any insertion at once and moves every ball forward. Balls past the path end then
    /// become hidden in RecalculatePositions.
    /// </summary>
    public void UpdateBallsAfterFailure()
    {
        foreach (BallDriver ball in GetAllBalls())
        {
            if (ball.isInserting)
            {
                ball.insertionProgress = 2;
            }

            ball.pathPosition += speedAfterFailure * Time.deltaTime;
        }
    }

    /// <summary>
    /// Balls share one forward-only line-part enumerator, so GetAllBalls must yield them in
    /// ascending path position for each ball to land on its own part.
    /// </summary>
    void RecalculatePositions()
    {
        // calculate position
        using (var pathPartsEnumerator = levelPathData.GetLineParts().GetEnumerator())
        {
            pathPartsEnumerator.MoveNext();

            foreach (BallDriver ball in GetAllBalls())
            {
                (LevelLinePointData, LevelLinePointData) linePart = pathPartsEnumerator.Current;
                while (ball.pathPosition > linePart.Item2.pathPosition && pathPartsEnumerator.MoveNext())
                {
                    linePart = pathPartsEnumerator.Current;
                }

                LevelLinePointData start = linePart.Item1;
                LevelLinePointData end = linePart.Item2;
                float lerpValue = Mathf.InverseLerp(start.pathPosition, end.pathPosition, ball.pathPosition);
                Vector2 position = Vector2.Lerp(start.position, end.position, lerpValue);

                // insertion perpendicular offset
                if (ball.isInserting)
                {
                    // The offset is applied along the left-hand normal of the line part, e.g.
                    // direction (1,0) gives normal (0,1). It fades out as insertion progresses.
                    Vector2 direction = (end.position - start.position).normalized;
                    Vector2 normal = new Vector2(-direction.y, direction.x);
                    position += ball.perpendicularOffset * normal;
                }

                ball.SetPosition(position);

                // Balls are shown only for positions above 0 and up to Length, so a ball at
                // position 0 stays hidden.
                ball.SetIsVisible(ball.pathPosition > 0 && ball.pathPosition <= levelPathData.Length);
                // A ball counts as underground only when both ends of its line part are underpass
                // points.
                ball.SetIsUnderground(start.isUnderpass && end.isUnderpass);
                // Spawning progress ramps linearly across the spawn zone: position 0.15 with a 0.3
                // zone gives 0.5.
                ball.SetSpawningProgress(ball.pathPosition > spawnZoneLength ? 1 : Mathf.Lerp(0, 1, ball.pathPosition / spawnZoneLength));
            }
        }

        // teeth-obstacles
        if (teethObstacles.Count > 0)
        {
            using (var pathPartsEnumerator = levelPathData.GetLineParts().GetEnumerator())
            {
                pathPartsEnumerator.MoveNext();

                foreach (TeethObstacleDriver teethObstacle in teethObstacles)
                {
                    (LevelLinePointData, LevelLinePointData) prevPair = (null, null);
                    (LevelLinePointData, LevelLinePointData) currentPair = pathPartsEnumerator.Current;
                    while (teethObstacle.pathPosition > currentPair.Item2.pathPosition && pathPartsEnumerator.MoveNext())
                    {
                        prevPair = currentPair;
                        currentPair = pathPartsEnumerator.Current;
                    }
                    LevelLinePointData start = currentPair.Item1;
                    LevelLinePointData end = currentPair.Item2;

                    float lerpValue = Mathf.InverseLerp(start.pathPosition, end.pathPosition, teethObstacle.pathPosition);
                    Vector2 position = Vector2.Lerp(start.position, end.position, lerpValue);

                    Vector2 currentDirection = end.position - start.position;
                    // Rotation blends from the previous part's angle against the down axis to the
                    // current part's, by the position within the current part, so the obstacle
                    // turns through corners. On the first part both angles are equal.
                    float currentAngle = Vector2.SignedAngle(currentDirection, Vector2.down);
                    float prevAngle = (prevPair.Item1 != null) ? Vector2.SignedAngle(prevPair.Item2.position - prevPair.Item1.position, Vector2.down) : currentAngle;

                    teethObstacle.obj.transform.localPosition = position.WithZ(-4f);
                    teethObstacle.obj.transform.localEulerAngles = Vector3.back * Mathf.LerpAngle(prevAngle, currentAngle, lerpValue);
                }
            }
        }
    }

    /// <summary>
    /// Finds the line part holding the hit ball and projects the fired ball onto it to get a side
    /// offset, capped at 0.7 ball widths. The new ball is then put half a width ahead of or behind
    /// the hit ball, on whichever side the fired ball is nearer to.
    /// </summary>
    public void InsertFiredBall(FiredBallData firedBall, BallDriver hitBall)
    {
        firedBall.ball.ZPos = 0f;

        Vector2 direction = Vector2.zero;

        float perpendicularOffset = 0;
        foreach ((LevelLinePointData startPoint, LevelLinePointData endPoint) in levelPathData.GetLineParts())
        {
            if (hitBall.pathPosition <= endPoint.pathPosition)
            {
                direction = (endPoint.position - startPoint.position).normalized;

                float t = Vector2.Dot(firedBall.ball.Position - startPoint.position, direction);

                Vector2 point = startPoint.position + direction * t;

                perpendicularOffset = Mathf.Min((firedBall.ball.Position - point).magnitude, Ball.Width * 0.7f);

                // The cross product's z equals the dot product with the normal (-y, x) used in
                // RecalculatePositions. A negative z puts the fired ball on the opposite side of
                // that normal, so the offset is negated to start the ball on the side it came
                // from.
                float z = Vector3.Cross(endPoint.position - startPoint.position, firedBall.ball.Position - startPoint.position).z;

                bool isLeft = z < 0;
                if (isLeft)
                {
                    perpendicularOffset *= -1;
                }

                break;
            }
        }

        // Squared distances to the two half-width targets decide the side without taking square
        // roots.
        Vector2 nextBallTarget = hitBall.GetPosition() + direction * Ball.Width * 0.5f;
        Vector2 previousBallTarget = hitBall.GetPosition() - direction * Ball.Width * 0.5f;

        float nextBallTargetDistSq = (nextBallTarget - firedBall.ball.Position).sqrMagnitude;
        float previousBallTargetDistSq = (previousBallTarget - firedBall.ball.Position).sqrMagnitude;

        // The new ball starts at the hit ball's position with the fired Ball object, then is
        // shifted half a width and linked on the chosen side.
        BallDriver newBall = new BallDriver(hitBall.pathPosition, firedBall, perpendicularOffset);

        if (nextBallTargetDistSq < previousBallTargetDistSq)
        {
            newBall.pathPosition += Ball.Width * 0.5f;
            newBall.PutAfterBall(hitBall);
        }
        else
        {
            newBall.pathPosition -= Ball.Width * 0.5f;
            newBall.PutBeforeBall(hitBall);
        }

        LevelController.Instance.FiredBallAddedEvent(newBall);
    }

    /// <summary>
    /// True once movement has started and every segment is gone, leaving the sentinel with no
    /// successor.
    /// </summary>
    public bool IsCleared => initialized && nullSegment.nextSegment == null;


    // utils

    public IEnumerable<BallDriver> GetAllBalls()
    {
        SegmentDriver segment = nullSegment;
        while (segment != null)
        {
            foreach (BallDriver ball in segment.GetBalls())
            {
                yield return ball;
            }

            segment = segment.nextSegment;
        }
    }
}
