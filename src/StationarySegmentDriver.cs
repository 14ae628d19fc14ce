/*
 * Holds a run of balls in place until the segment behind catches up, then pushes forward by the
 * overlap and merges into that segment. If the balls on either side of the gap share a colour, it
 * becomes a reverse segment instead. The explosion multiplier it passes on lasts for one update
 * only.
 */
using UnityEngine;

public class StationarySegmentDriver : SegmentDriver
{
    float explosionMultiplier = 1;
    public bool IsAfterFirstUpdate { get; private set; } = false;

    public StationarySegmentDriver(BallDriver firstBall, BallDriver lastBall, float explosionMultiplierFirstUpdate)
        : base(firstBall, lastBall)
    {
        explosionMultiplier = explosionMultiplierFirstUpdate;
    }

    // explosionMultiplier from finished explosion gets applied on first update
    public void SetExplosionMultiplierForOneUpdate(float multiplier)
    {
        explosionMultiplier = multiplier;
    }

    public override void Update()
    {
        bool hasUpdatedBalls = false;
        // Add before segment
        if (!(previousSegment is NullSegmentDriver))
        {
            // Finished explosions are handled before merging, since they may empty and remove this
            // segment.
            float overlap = GetOverlapWithPrevious();
            if (overlap > 0)
            {
                UpdateBalls(overlap);
                HandleFinishedExplosions();
                hasUpdatedBalls = true;

                // merge segments if not empty
                if (!IsRemoved)
                {
                    // Appends this segment's balls after the previous segment's last ball, takes
                    // over its trailing sentinel, then unlinks this segment.
                    previousSegment.LastBall.next = FirstBall;
                    FirstBall.previous = previousSegment.LastBall;
                    LastBall.next = previousSegment.lastElement;
                    previousSegment.lastElement.previous = LastBall;

                    RemoveSegment();
                }
            }
        }

        if (!hasUpdatedBalls)
        {
            UpdateBalls(0);
            HandleFinishedExplosions();
        }

        // join forward-facing segments
        if (!IsRemoved && !(previousSegment is NullSegmentDriver) && (previousSegment.LastBall.GetColor() == FirstBall.GetColor()))
        {
            SwitchToSegment(new ReverseSegmentDriver(FirstBall, LastBall, explosionMultiplier));
        }

        // reset one-update-only value
        explosionMultiplier = 1;
        IsAfterFirstUpdate = true;
    }
}
