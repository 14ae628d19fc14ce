/// <summary>
/// scalarPos is the distance along the sweep direction at the first touch.
/// </summary>
public struct ColliderHit
{
    public float scalarPos;
}
