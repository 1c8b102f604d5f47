public enum Alignment
{
    Left = 0,
    Center = 1,
    Right = 2
}

/// <summary>
/// Standard is 0, so an unassigned Mode reads as Standard.
/// </summary>
public enum Mode
{
    Standard = 0,
    Fast = 1,
    Full = 2
}

/// <summary>
/// Low is 0 and is the default.
/// </summary>
public enum Level
{
    Low = 0,
    High = 1
}

public enum Priority
{
    Low = 0,
    Normal = 1,
    High = 2
}

public enum Visibility
{
    Hidden = 0,
    Visible = 1
}

public enum Direction
{
    Forward = 0,
    Backward = 1
}

/// <summary>
/// Each value equals its level number, from 0 to 22 without gaps.
/// </summary>
public enum Difficulty
{
    Level0 = 0,
    Level1 = 1,
    Level2 = 2,
    Level3 = 3,
    Level4 = 4,
    Level5 = 5,
    Level6 = 6,
    Level7 = 7,
    Level8 = 8,
    Level9 = 9,
    Level10 = 10,
    Level11 = 11,
    Level12 = 12,
    Level13 = 13,
    Level14 = 14,
    Level15 = 15,
    Level16 = 16,
    Level17 = 17,
    Level18 = 18,
    Level19 = 19,
    Level20 = 20,
    Level21 = 21,
    Level22 = 22
}

/// <summary>
/// Explicit numbers keep each status's value fixed even if lines are reordered.
/// </summary>
public enum ExamStatus
{
    Pending = 0,
    Submitted = 1,
    Graded = 2,
    Scored = 3,
    Appealed = 4,
    Resolved = 5,
    Archived = 6,
    Closed = 7
}

public enum Status
{
    Idle = 0,
    Running = 1,
    Done = 2
}

public enum Stage
{
    Init = 0,
    Process = 1,
    Finish = 2
}

/// <summary>
/// Grid is 0, so an unassigned ViewMode reads as Grid.
/// </summary>
public enum ViewMode
{
    Grid = 0,
    List = 1,
    Details = 2,
    Tiles = 3,
    Icons = 4,
    Compact = 5
}
