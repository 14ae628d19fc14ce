using System;

/// <summary>
/// Level-editor data kept in LevelPathData; the game does not read it.
/// </summary>
[Serializable]
public class UnderpassData { }
