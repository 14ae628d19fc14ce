/// <summary>
/// Head sentinel of a path's segment chain, linking back to its path driver.
/// </summary>
public class NullSegmentDriver : SegmentDriver
{
    public LevelPathDriver levelPath;

    public NullSegmentDriver(LevelPathDriver levelPath)
        : base()
    {
        this.levelPath = levelPath;
    }
}
