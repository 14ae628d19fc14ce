/*
 * Rebuilds the visible level from a LevelData. It first clears whatever earlier loads left under
 * the two parent transforms. For each level path it then places start and end portals, splits the
 * point list into surface and underpass runs drawn as separate line renderers with exit markers
 * where they meet, and spawns log and teeth obstacles. Solid, laser and cloud obstacles follow.
 * Colliders on the log, teeth, solid and laser objects go into one list, which is returned with a
 * map from each teeth edge pair's first entry to its spawned object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameBoard : MonoBehaviour
{
    [Serializable]
    public class Prefabs
    {
        public LineRenderer levelPathLine;
        public LineRenderer underpassLine;
        public GameObject underpassExit;
        public GameObject startPortal;
        public GameObject endPortal;
        public List<GameObject> stones;
        public List<GameObject> trees;
        public GameObject logObstacle;
        public GameObject teethObstacle;
        public LaserObstacle laserObstaclePrefab;
        public CloudsObstacle cloudsObstaclePrefab;
    }
    
    /// <summary>
    /// A run of consecutive points drawn with one line renderer; neighbouring runs share their
    /// boundary point so the lines join.
    /// </summary>
    private class LevelPathPart
    {
        public bool isUnderpass;
        public List<Vector2> points;
    }

    /// <summary>
    /// Colliders are listed in spawn order: path by path, then solid obstacles, then laser
    /// obstacles.
    /// </summary>
    public struct LoadLevelResult
    {
        public List<CustomCollider> obstacleColliders;
        public Dictionary<PathObstacleData, GameObject> teethObstacleObjs;
    }

    [SerializeField]
    private Prefabs prefabs;
    
    [SerializeField]
    private Transform pathsParent;
    
    [SerializeField]
    private Transform elementsParent;

    public LoadLevelResult LoadLevel(LevelData level)
    {
        // Destroy only takes effect at the end of the frame, so the old children still exist while
        // the new ones are being added.
        foreach (Transform t in pathsParent)
        {
            Destroy(t.gameObject);
        }
        
        foreach (Transform t in elementsParent)
        {
            Destroy(t.gameObject);
        }
        
        var obstaclesColliders = new List<CustomCollider>();
        var teethObstacleObjs = new Dictionary<PathObstacleData, GameObject>();
        
        foreach (var levelPath in level.levelPaths)
        {
            var startPortal = Instantiate(prefabs.startPortal, elementsParent);
            // Each path needs at least two points, because the end portal reads the second-to-last
            // one. The distinct z values (2 here, 3 and 4 for lines, -1, -2 and -4 for markers and
            // obstacles) keep elements on separate depth layers.
            startPortal.transform.localPosition = levelPath.linePoints[0].position.WithZ(2f);

            var endPortal = Instantiate(prefabs.endPortal, elementsParent);
            var lastPointIndex = levelPath.linePoints.Count - 1;
            endPortal.transform.localPosition = levelPath.linePoints[lastPointIndex].position.WithZ(2f);
            // Rotating by the negated angle to Vector2.down turns the portal's local down axis
            // toward the previous point. If the previous point lies directly below the last, the
            // difference is (0,-1), the angle is 0 and the portal keeps its prefab rotation.
            endPortal.transform.localEulerAngles = Vector3.back * Vector2.SignedAngle((levelPath.linePoints[lastPointIndex - 1].position - levelPath.linePoints[lastPointIndex].position), Vector2.down);
            
            var pathParts = new List<LevelPathPart>();
            
            // Split example: flags surface, surface, under, under, surface for P0..P4 give a
            // surface run [P0,P1,P2], an underpass run [P2,P3] and a surface run [P3,P4]. Entering
            // an underpass copies the point into both runs, and leaving one starts the surface run
            // with the underpass's last point.
            foreach (var linePoint in levelPath.linePoints)
            {
                if (pathParts.Count == 0)
                {
                    pathParts.Add(new LevelPathPart { isUnderpass = linePoint.isUnderpass, points = new List<Vector2>{linePoint.position}});
                }
                else if (!pathParts.Last().isUnderpass && linePoint.isUnderpass)
                {
                    pathParts.Last().points.Add(linePoint.position);
                    pathParts.Add(new LevelPathPart { isUnderpass = true, points = new List<Vector2>{linePoint.position}});
                }
                else if (pathParts.Last().isUnderpass && !linePoint.isUnderpass)
                {
                    pathParts.Add(new LevelPathPart { isUnderpass = false, points = new List<Vector2>{pathParts.Last().points.Last(), linePoint.position}});
                }
                else
                {
                    pathParts.Last().points.Add(linePoint.position);
                }
            }
            
            foreach (var part in pathParts)
            {
                if (part.isUnderpass)
                {
                    var underpassLine = Instantiate(prefabs.underpassLine, pathsParent);
                    underpassLine.positionCount = part.points.Count;
                    underpassLine.SetPositions(part.points.Select(p => p.WithZ(4f)).ToArray());
                }
                else
                {
                    var levelPathLine = Instantiate(prefabs.levelPathLine, pathsParent);
                    levelPathLine.positionCount = part.points.Count;
                    levelPathLine.SetPositions(part.points.Select(p => new Vector3(p.x, p.y, 3f)).ToArray());

                    // A surface run that is not first begins where an underpass ends, so an exit
                    // marker goes on its first point, with its right axis turned along the run.
                    // Such a run is created with two points, so points[1] exists.
                    if (part != pathParts.First())
                    {
                        var underpassExit = Instantiate(prefabs.underpassExit, elementsParent);
                        underpassExit.transform.localPosition = part.points[0].WithZ(-1f);
                        underpassExit.transform.localEulerAngles = Vector3.back * Vector2.SignedAngle((part.points[1] - part.points[0]), Vector2.right);
                    }
                    
                    // A surface run followed by an underpass ends at the entry point, and this
                    // marker's right axis points back along the run. The underpass point was
                    // appended to this run, so it holds at least two points.
                    if (part != pathParts.Last())
                    {
                        var index = part.points.Count - 1;
                        var underpassExit = Instantiate(prefabs.underpassExit, elementsParent);
                        underpassExit.transform.localPosition = part.points[index].WithZ(-1f);
                        underpassExit.transform.localEulerAngles = Vector3.back * Vector2.SignedAngle((part.points[index - 1] - part.points[index]), Vector2.right);
                    }
                }
            }

            // One enumerator walks the line parts and never rewinds, so log obstacles are expected
            // in ascending pathPosition order. Each log searches forward from the part where the
            // previous log stopped.
            using (var linePartsEnumerator = levelPath.GetLineParts().GetEnumerator())
            {
                // Positions the enumerator on the first part before any log reads Current.
                linePartsEnumerator.MoveNext();

                foreach (var obstacle in levelPath.logObstacles)
                {
                    (LevelLinePointData a, LevelLinePointData b) linePart;
                    // Stops at the first part whose end pathPosition reaches the obstacle. If the
                    // parts run out, linePart keeps the last one, and InverseLerp below clamps the
                    // log to its end.
                    do
                    {
                        linePart = linePartsEnumerator.Current;
                    } while (!(obstacle.pathPosition <= linePart.b.pathPosition) && linePartsEnumerator.MoveNext());

                    // Example: a part from pathPosition 10 to 20 with an obstacle at 15 gives 0.5,
                    // so the log sits midway between the part's two points.
                    var pointAtlinePart = Mathf.InverseLerp(linePart.a.pathPosition, linePart.b.pathPosition, obstacle.pathPosition);
                    var position = Vector2.Lerp(linePart.a.position, linePart.b.position, pointAtlinePart);

                    var logObject = Instantiate(prefabs.logObstacle, elementsParent);
                    logObject.transform.localPosition = position.WithZ(-4f);
                    var angle = Vector2.SignedAngle(linePart.b.position - linePart.a.position, Vector2.down);
                    // SignedAngle returns -180 to 180, and angles outside -90..90 are turned half
                    // a circle. A part pointing up (180, becoming 360) therefore rotates the log
                    // the same as one pointing down (0).
                    if (angle < -90 || angle > 90)
                    {
                        angle += 180;
                    }
                    logObject.transform.localEulerAngles = Vector3.back * angle;
                    
                    obstaclesColliders.AddRange(logObject.GetComponentsInChildren<CustomCollider>());
                }
            }

            // Teeth objects keep their prefab position here. Dictionary.Add throws if two edge
            // pairs share the same first entry.
            foreach (var teethObstacleEdgePair in levelPath.teethObstacleEdgePairs)
            {
                var teethObject = Instantiate(prefabs.teethObstacle, elementsParent);
                obstaclesColliders.AddRange(teethObject.GetComponentsInChildren<CustomCollider>());
                teethObstacleObjs.Add(teethObstacleEdgePair.first, teethObject);
            }
        }

        foreach (var solidObstacle in level.solidObstacles)
        {
            // Ids are 1-based into the stone or tree prefab lists, so id 1 picks element 0. Any
            // type other than Stone uses the tree list.
            var index = solidObstacle.id - 1;
            var obstacleObj = Instantiate(solidObstacle.type == SolidObstacleType.Stone ? prefabs.stones[index] : prefabs.trees[index], elementsParent);
            obstacleObj.transform.localPosition = solidObstacle.position.WithZ(-2f);
            obstaclesColliders.AddRange(obstacleObj.GetComponentsInChildren<CustomCollider>());
        }

        foreach (var laserObstacle in level.laserObstacles)
        {
            var laserObstacleObj = Instantiate(prefabs.laserObstaclePrefab, elementsParent);
            laserObstacleObj.Init(laserObstacle.startPosition, laserObstacle.endPosition, laserObstacle.timeInterval);
            obstaclesColliders.AddRange(laserObstacleObj.GetComponentsInChildren<CustomCollider>());
        }

        // Cloud objects are only positioned by their y value and add no colliders to the result.
        foreach (var cloudObstacle in level.cloudsObstacles)
        {
            var cloudsObstacleObj = Instantiate(prefabs.cloudsObstaclePrefab, elementsParent);
            cloudsObstacleObj.SetPosition(cloudObstacle.y);
        }

        return new LoadLevelResult
        {
            obstacleColliders = obstaclesColliders,
            teethObstacleObjs = teethObstacleObjs
        };
    }
}
