/*
 * Returns serialized levels by index, first precomputing each level's data with that index.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelDataManager : MonoBehaviour
{
    [SerializeField] List<LevelData> levels;

    public LevelData GetLevel(int index)
    {
        levels[index].PrecomputeData(index);
        return levels[index];
    }

    private void Update()
    {
    }
}
