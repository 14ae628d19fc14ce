/*
 * Runs one level's gameplay each frame. It builds one path driver per path in the level data,
 * advances them, moves fired balls and resolves their hits, and raises the cleared event once
 * every path reports cleared. Fired balls enter through HandleBallFired and leave the set when
 * they hit a chain ball, hit an active obstacle or fly off screen. ReleaseResources removes every
 * chain ball, reclaims every ball in flight and nulls both collections, so Update must not run
 * after it.
 */
using DG.Tweening;
using static GameBoard;
using System.Collections.Generic;
using UnityEngine;

public class LevelDriver
{
    public static readonly float initialDelay = 0.5f;
    LevelData levelData;
    LoadLevelResult gameBoardResult;
    List<LevelPathDriver> levelPaths;
    /// <summary>
    /// Balls in flight; a set, so adding the same fired ball twice tracks it only once.
    /// </summary>
    HashSet<FiredBallData> firedBalls;
    Camera cam;

    public LevelDriver(LevelData levelData,LoadLevelResult gameBoardResult)
    {
        this.levelData = levelData;
        this.gameBoardResult = gameBoardResult;
        levelPaths = new List<LevelPathDriver>();
        foreach (var levelPathData in levelData.levelPaths)
        {
            levelPaths.Add(new LevelPathDriver(levelPathData, gameBoardResult));
        }
        firedBalls = new HashSet<FiredBallData>();
        // Cached once here and used only for the off-screen test of fired balls.
        cam = Camera.main;
    }

    /// <summary>
    /// A second call does nothing, because ReleaseResources leaves both collections null and checks
    /// for that.
    /// </summary>
    ~LevelDriver()
    {
        ReleaseResources();
    }

    public void ReleaseResources()
    {
        if (levelPaths != null)
        {
            foreach (var levelPath in levelPaths)
            {
                foreach (var ball in levelPath.GetAllBalls())
                {
                    ball.RemoveBall();
                }
            }
        }
        levelPaths = null;
        if(firedBalls != null)
        {
            foreach (var firedBall in firedBalls)
            {
                firedBall.ball.Reclaim();
            }
        }
        firedBalls = null;
    }

    public void Update()
    {
        foreach (var levelPath in levelPaths)
        {
            levelPath.Update();
        }

        //Process fired balls
        List<FiredBallData> removeFiredBalls = new List<FiredBallData>();
        // Dead balls are removed in the next loop, because changing the HashSet during this
        // enumeration would throw.
        foreach (var firedBall in firedBalls)
        {
            bool alive = UpdateFiredBall(firedBall);
            if (!alive)
            {
                removeFiredBalls.Add(firedBall);
            }
        }
        foreach (var firedBall in removeFiredBalls)
        {
            firedBalls.Remove(firedBall);
        }

        //Check level cleared
        if (!LevelController.Instance.LevelCleared)
        {
            // Checked only while the controller does not yet report the level cleared. Every path
            // must be cleared, and an empty path list counts as cleared.
            bool cleared = true;
            foreach (var levelPath in levelPaths)
            {
                if (!levelPath.IsCleared)
                {
                    cleared = false;
                }
            }
            if (cleared)
            {
                // One list of remaining points per path, in the same order as levelPaths.
                List<List<Vector2>> paths = new List<List<Vector2>>();
                foreach (var levelPath in levelPaths)
                {
                    paths.Add(levelPath.GetRemainingPathPoints());
                }
                LevelController.Instance.LevelClearedEvent(paths);
            }
        }
    }

    public void HandleBallFired(FiredBallData firedBall)
    {
        firedBalls.Add(firedBall);
    }

    /// <summary>
    /// Returns false when the ball's flight is over (inserted, exploded on an obstacle or reclaimed
    /// off screen) and true while it keeps flying. It sweeps a stadium of ball width along this
    /// frame's segment against every eligible chain ball and active obstacle, and only the nearest
    /// hit acts.
    /// </summary>
    bool UpdateFiredBall(FiredBallData firedBall)
    {
        var ball = firedBall.ball;
        //Raycast to find first, and if we have collision, transfer the ball
        Vector2 start = ball.Position;
        Vector2 v = firedBall.direction;
        // Frame-rate independent step; at speed 18 and 60 fps the ball sweeps 0.3 units this
        // frame.
        float dist = FiredBallData.speed * Time.deltaTime;
        //Did not collide, just update the position
        Vector2 normalPos = start + v * dist;

        // A later hit replaces minDist and minFunc only if strictly nearer, so on a tie the
        // earlier chain ball wins, and chain balls win ties against obstacles.
        float minDist = float.PositiveInfinity;
        System.Action minFunc = null;
        foreach (LevelPathDriver levelPath in levelPaths)
        {
            foreach(var marble in levelPath.GetAllBalls())
            {
                // Underground, inserting and exploding balls are skipped, so the shot passes
                // through them.
                if (!marble.GetIsUnderground() && !marble.isInserting && !marble.IsExploding
                    && marble.GetCollider().CollidesWithStadium(start, v, dist, Ball.Width, out var hit)
                    && hit.scalarPos < minDist)
                {
                    minDist = hit.scalarPos;
                    // Deferred so that only the nearest hit acts; levelPath and marble are
                    // per-iteration foreach variables, so each closure keeps its own pair.
                    minFunc = () =>
                    {
                        levelPath.InsertFiredBall(firedBall, marble);
                    };
                }
            }
        }
        foreach (var obstacleCollider in gameBoardResult.obstacleColliders)
        {
            if (obstacleCollider.gameObject.activeInHierarchy
                && obstacleCollider.CollidesWithStadium(start, v, dist, Ball.Width, out var hit)
                && hit.scalarPos < minDist)
            {
                minDist = hit.scalarPos;
                // Contact point along the direction: start (0,0), direction (1,0) and scalarPos
                // 0.2 give (0.2,0).
                Vector2 finalPosition = start + v * hit.scalarPos;
                minFunc = () =>
                {
                    ball.Position = finalPosition;
                    ball.Explode(true, null);
                    Managers.SoundManager.PlayObstacleHitClip();
                };
            }
        }

        if (minFunc != null)
        {
            // Running the chosen action ends this ball's flight, so Update drops it from the set.
            minFunc();
            return false;
        }

        // No hit, so the ball moves the full step.
        ball.Position = normalPos;
        var screenPos = cam.WorldToScreenPoint(ball.transform.position);
        // Reclaimed once it is more than 100 pixels past any screen edge, for example at x = -101
        // or x = Screen.width + 101.
        if (screenPos.x < -100 || screenPos.x > Screen.width+100 ||
            screenPos.y < -100 || screenPos.y > Screen.height+100)
        {
            ball.Reclaim();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Explodes each surfaced, non-exploding chain ball whose distance to the ray's infinite line
    /// is under half a ball width plus 0.5; with a width of 1 that limit is 1.0. The cross product
    /// with the offset gives that distance because Unity keeps Ray.direction normalized.
    /// </summary>
    public void HandleLaserAbility(Ray ray)
    {
        int count = 0;
        foreach(LevelPathDriver levelPath in levelPaths)
        {
            foreach(var marble in levelPath.GetAllBalls())
            {
                if (!marble.GetIsUnderground() && !marble.IsExploding)
                {
                    Vector2 v = marble.GetPosition();
                    float dist = Vector3.Cross(ray.direction, (Vector3)v - ray.origin).magnitude;
                    if (dist < Ball.Width * 0.5f + 0.5f)
                    {
                        marble.StartExploding(1, null);
                        count++;
                    }
                }
            }
        }
        // The sound plays once per laser, and only if at least one ball was hit.
        if(count > 0)
        {
            Managers.SoundManager.PlayMatch3Clip();
        }
    }
}
