/*
 * Serializable data for a level's path and its obstacles. PrecomputeData walks the line points and
 * derives the values marked NonSerialized, so it has to run again after each deserialization: each
 * point's distance along the path, each path obstacle's distance, the total Length, the list of
 * log obstacles, and the teeth obstacles grouped into start/end pairs. GetLineParts lazily lists
 * the consecutive point pairs that make up the segments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SolidObstacleData
{
    public SolidObstacleType type;
    public int id = 0;
    public Vector2 position;
}

[Serializable]
public class LaserObstacleData
{
    public Vector2 startPosition;
    public Vector2 endPosition;
    public float timeInterval = 2f;
}

[Serializable]
public class CloudsObstacleData
{
    public float y;
}

[Serializable]
public class PlayerData
{
    public Vector2 position;
}

[Serializable]
public class PathObstacleData
{
    public PathObstacleType type;

    public float t;

    public float localT;
    public int pointAfterIndex;

    /// <summary>
    /// Not saved. PrecomputeData fills it from localT along the segment that ends at
    /// pointAfterIndex.
    /// </summary>
    [NonSerialized] public float pathPosition;

    /// <summary>
    /// Read only through pathObstacles' entries; the default is 0.5 when the data omits it.
    /// </summary>
    public float teethSpeed = .5f;
}

[Serializable]
public class LevelLinePointData
{
    public Vector2 position;
    public bool isUnderpass;

    [NonSerialized] public float pathPosition;
}

[Serializable]
public class LevelPathData
{
    public Vector2 position;

    /// <summary>
    /// Collections other than pathObstacles have no initializer, so they are null unless serialized
    /// data fills them.
    /// </summary>
    public List<string> elements;
    public List<AnchorPointData> anchorPoints;
    public List<UnderpassData> underpasses;
    public List<LevelLinePointData> linePoints;
    public List<PathObstacleData> pathObstacles = new List<PathObstacleData>();

    public float speedCoefficient = 1f;

    [NonSerialized] public float Length;

    [NonSerialized] public List<PathObstacleData> logObstacles;
    [NonSerialized] public List<(PathObstacleData first, PathObstacleData second)> teethObstacleEdgePairs;

    /// <summary>
    /// Obstacles are matched in list order, and at most one per segment, so pathObstacles must be
    /// sorted by pointAfterIndex with distinct values. At least one line point is needed, because
    /// Last() throws on an empty list.
    /// </summary>
    public void PrecomputeData()
    {
        logObstacles = new List<PathObstacleData>();
        teethObstacleEdgePairs = new List<(PathObstacleData, PathObstacleData)>();

        PathObstacleData latestTeethObstacleEdge = null;

        var pathObstacleIndex = 0;

        for (int i = 0; i < linePoints.Count; i++)
        {
            if (i == 0)
            {
                linePoints[0].pathPosition = 0;
            }
            else
            {
                // Example: points (0,0), (3,4), (3,10) get path positions 0, 5 and 11, and Length
                // becomes 11.
                var partLength = Vector2.Distance(linePoints[i - 1].position, linePoints[i].position);

                linePoints[i].pathPosition = linePoints[i - 1].pathPosition + partLength;

                if (pathObstacleIndex >= pathObstacles.Count)
                    continue;

                var pathObstacle = pathObstacles[pathObstacleIndex];

                if (pathObstacle.pointAfterIndex != i)
                    continue;

                // An obstacle with pointAfterIndex 2 and localT 0.5 on the points above lands at 5
                // + 6·0.5 = 8.
                pathObstacle.pathPosition = linePoints[i - 1].pathPosition + partLength * pathObstacle.localT;

                if (pathObstacle.type == PathObstacleType.Log)
                {
                    logObstacles.Add(pathObstacle);
                }
                else
                {
                    // Consecutive non-log obstacles alternate between opening and closing a pair.
                    // An odd last one stays open and is never added.
                    if (latestTeethObstacleEdge == null)
                    {
                        latestTeethObstacleEdge = pathObstacle;
                    }
                    else
                    {
                        teethObstacleEdgePairs.Add((latestTeethObstacleEdge, pathObstacle));
                        latestTeethObstacleEdge = null;
                    }
                }

                pathObstacleIndex++;
            }
        }

        Length = linePoints.Last().pathPosition;
    }

    /// <summary>
    /// Returns n−1 pairs for n points, and none for zero or one point. The pairs are produced only
    /// as the caller enumerates.
    /// </summary>
    public IEnumerable<(LevelLinePointData, LevelLinePointData)> GetLineParts()
    {
        LevelLinePointData last = null;

        foreach (var current in linePoints)
        {
            if (last != null)
            {
                yield return (last, current);
            }

            last = current;
        }
    }
}
