using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The normal colours plus one entry for each ability ball.
/// </summary>
[CreateAssetMenu(fileName = "BallColors", menuName = "ScriptableObjects/ BallColors", order = 2)]
public class BallColors : ScriptableObject
{
    public List<BallColor> ballColors;
}
