/*
 * Each ball on the path is a node in a doubly linked list whose ends are NullSegmentElement
 * sentinels owned by a segment. The node pairs a path position with a pooled Ball object, which
 * holds the screen position, colour and visibility. Insertion state makes a fired ball slide in
 * from a side offset while its apparent width grows. Explosion logic follows previous and next
 * links to find runs of one colour. Exploding balls are only flagged here; the owning segment cuts
 * them out of the list once Ball.IsExploded reports them finished.
 */
using UnityEngine;

/// <summary>
/// Link node shared by balls and sentinels, so a segment's list can end in non-ball elements; code
/// tells them apart with "is BallDriver" checks.
/// </summary>
public abstract class SegmentElement
{
    public SegmentElement previous;
    public SegmentElement next;
}

public class NullSegmentElement : SegmentElement { }

public class BallDriver : SegmentElement
{
    Ball ballObj = null;
    public float pathPosition = 0;
    float initialPerpendicularOffset;
    public bool IsExploding = false;

    public Ball Debug_GetBallObj()
    {
        return ballObj;
    }

    // insertion
    public static float insertionDuration = 0.2f;
    /// <summary>
    /// Rate at which an inserting ball makes room: one ball width per insertion duration.
    /// </summary>
    public static float insertionSpeed = Ball.Width / insertionDuration;
    /// <summary>
    /// Any value of 1 or more means not inserting. Fired balls start at 0 and advance by elapsed
    /// time over insertionDuration; 2 is the resting value set when insertion ends.
    /// </summary>
    public float insertionProgress = 2;
    public bool isInserting => insertionProgress < 1;
    public float perpendicularOffset
    {
        get
        {
            if (!isInserting) { return 0; }
            // The offset shrinks linearly to zero: an initial offset of 0.6 at progress 0.25 gives
            // 0.45.
            return (1 - insertionProgress) * initialPerpendicularOffset;
        }
    }
    /// <summary>
    /// Used in overlap checks, so an inserting ball at progress 0.5 counts as half a ball width.
    /// </summary>
    public float ApparentWidth => Ball.Width * (isInserting ? insertionProgress : 1);

    // explosion
    public float explosionMultiplier = 1;
    public static float explosionMultiplierIncrement = 0.5f;

    /// <summary>
    /// With no Ball given, one is taken from BallPool and initialised; a given Ball is used as it
    /// is.
    /// </summary>
    public BallDriver(float pathPosition = 0, Ball ballObj = null)
    {
        this.pathPosition = pathPosition;

        // Ball object
        if (ballObj != null)
        {
            this.ballObj = ballObj;
        }
        else
        {
            this.ballObj = BallPool.Instance.Get();
            this.ballObj.Init();
        }
    }

    /// <summary>
    /// Fired balls reuse their flying Ball object and start insertion at progress 0, with the side
    /// offset they hit from.
    /// </summary>
    public BallDriver(float pathPosition, FiredBallData firedBall, float initialPerpendicularOffset)
        : this(pathPosition, firedBall.ball)
    {
        insertionProgress = 0;
        this.initialPerpendicularOffset = initialPerpendicularOffset;
    }

    public void SetPosition(Vector2 position)
    {
        ballObj.Position = position;
    }

    public Vector2 GetPosition()
    {
        return ballObj.Position;
    }

    public Vector2 GetWorldPosition()
    {
        return ballObj.WorldPosition;
    }

    public BallColor GetColor()
    {
        return ballObj.ballColor;
    }

    public void SetIsVisible(bool isVisible)
    {
        ballObj.IsVisible = isVisible;
    }

    public void SetIsUnderground(bool isUnderground)
    {
        ballObj.IsUnderground = isUnderground;
    }

    public bool GetIsUnderground()
    {
        return ballObj.IsUnderground;
    }

    // visuals

    public void SetSpawningProgress(float progress)
    {
        ballObj.SetSpawningProgress(progress);
    }

    // collision

    public CustomCollider GetCollider()
    {
        return ballObj.Collider;
    }

    // explosion

    public void StartExploding(float multiplier = 1, BallColor explosionBallColor = null)
    {
        // Keeps a ball that is already exploding from raising the event again and restarting its
        // explosion, e.g. when a bomb radius and a colour match cover the same ball.
        if (IsExploding)
        {
            return;
        }
        explosionMultiplier = multiplier;
        LevelController.Instance.BallWillExplodeEvent(this, multiplier);

        IsExploding = true;
        ballObj.Explode(false, explosionBallColor);
    }

    public bool IsExploded => ballObj.IsExploded;

    // doubly-linked list

    public void PutAfterElement(SegmentElement otherElem)
    {
        // Links this ball between otherElem and its successor. otherElem must already have a next
        // element, which the trailing sentinel supplies at the end of a segment.
        previous = otherElem;
        next = otherElem.next;
        next.previous = this;
        previous.next = this;
    }

    public void PutBeforeBall(BallDriver otherBall)
    {
        // Inserting before a ball means inserting after its predecessor, which may be the
        // segment's leading sentinel.
        PutAfterElement(otherBall.previous);
    }

    public void PutAfterBall(BallDriver otherBall)
    {
        PutAfterElement(otherBall);
    }

    private static void StartIntervalExplosion(BallDriver firstBall, BallDriver lastBall, float multiplier, BallColor explosionBallColor = null)
    {
        // Walks forward from firstBall through lastBall inclusive. The loop also stops at the
        // first non-ball element, so it never leaves the segment.
        for (SegmentElement segmentElement = firstBall; segmentElement is BallDriver ball && segmentElement != lastBall.next; segmentElement = ball.next)
        {
            ball.StartExploding(multiplier, explosionBallColor);
        }

        Managers.SoundManager.PlayMatch3Clip();
    }

    public void StartExplosionIfColorMatches(float multiplier = 1)
    {
        BallDriver firstBall = this;
        BallDriver lastBall = this;
        int ballCount = 1;

        // Counts the run of same-coloured balls around this one. Two matches before and none after
        // give a count of 3, which explodes all three.
        while (firstBall.previous is BallDriver previousBall && previousBall.GetColor() == this.GetColor())
        {
            ballCount++;
            firstBall = previousBall;
        }

        while (lastBall.next is BallDriver nextBall && nextBall.GetColor() == this.GetColor())
        {
            ballCount++;
            lastBall = nextBall;
        }

        if (ballCount >= 3)
        {
            StartIntervalExplosion(firstBall, lastBall, multiplier);
        }
    }

    public void HandleColorAbilityBall() // should only be called after insertion
    {
        BallDriver firstBall = this;
        BallDriver lastBall = this;

        BallColor explosionColor = null;
        // previous
        if (previous is BallDriver previousBall)
        {
            explosionColor = previousBall.GetColor();

            // Extends backwards over balls matching the neighbour's colour rather than this
            // ball's. The ability ball therefore removes the adjacent run on each side together
            // with itself, and the two runs may differ in colour.
            while (firstBall.previous is BallDriver previousBall_ && previousBall_.GetColor() == previousBall.GetColor())
            {
                firstBall = previousBall_;
            }
        }

        //next
        if (next is BallDriver nextBall)
        {
            if (explosionColor == null)
            {
                explosionColor = nextBall.GetColor();
            }

            while (lastBall.next is BallDriver nextBall_ && nextBall_.GetColor() == nextBall.GetColor())
            {
                lastBall = nextBall_;
            }
        }

        StartIntervalExplosion(firstBall, lastBall, 1, explosionColor);
    }

    /// <summary>
    /// Returns the Ball object to its pool and drops the reference, so the finalizer will not
    /// reclaim it again.
    /// </summary>
    public void RemoveBall()
    {
        ballObj.Reclaim();
        ballObj = null;
    }

    ~BallDriver()
    {
        if (ballObj != null)
        {
            ballObj.Reclaim();
        }
    }
}
