/*
 * Holds a level's authored data as a Unity asset: paths, obstacles, ball count, disabled colours
 * and score thresholds. It also keeps runtime-only state that is not serialised.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelData", menuName = "ScriptableObjects/ LevelData", order = 1)]
public class LevelData : ScriptableObject
{
    // editor data
    public PlayerData player;
    public List<LevelPathData> levelPaths;
    public List<SolidObstacleData> solidObstacles = new List<SolidObstacleData>();
    public List<LaserObstacleData> laserObstacles = new List<LaserObstacleData>();
    public List<CloudsObstacleData> cloudsObstacles = new List<CloudsObstacleData>();
    // abstract
    public int numberOfBalls;
    public List<string> disabledBallColorNames = new List<string>();
    public List<int> requiredScores = new List<int> { 1000, 1200, 1400 };
    // dynamic
    [System.NonSerialized] public int index = -1;
    [System.NonSerialized] private bool precomputed = false;

    /// <summary>
    /// Runs once per loaded asset. Later calls keep the first index and skip path precomputation,
    /// because the flag is not serialised.
    /// </summary>
    public void PrecomputeData(int index = -1)
    {
        if (precomputed)
        {
            return;
        }

        this.index = index;

        foreach (LevelPathData levelPathData in levelPaths)
        {
            levelPathData.PrecomputeData();
        }

        precomputed = true;
    }
}
