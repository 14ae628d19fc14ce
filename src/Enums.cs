public enum BallType { Normal, ColorAbility, BombAbility, LaserAbility }

public enum SolidObstacleType { Stone, Tree }

/// <summary>
/// Every type other than Log is read as a teeth obstacle edge.
/// </summary>
public enum PathObstacleType { Log, Teeth }
