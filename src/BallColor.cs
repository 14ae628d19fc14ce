using System;
using UnityEngine;

/// <summary>
/// One kind of ball; name is matched against LevelData.disabledBallColorNames.
/// </summary>
[Serializable]
public class BallColor
{
    public string name;
    public BallType type;
    public Color color;
}
