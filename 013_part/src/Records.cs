using System;
using System.Collections.Generic;

/// <summary>
/// Json.NET handles public fields by default.
/// </summary>
public class PaperEntry
{
    public string Title;
    public int Year;
    /// <summary>
    /// Bank and Class default to their NONE members (0) until set.
    /// </summary>
    public PaperBank Bank;
    public PaperClass Class;
    public int Index;
    public int Rank;
    public string FilePath;
}

public class ErrorRecord
{
    private Difficulty difficulty;
    private int code;
    private string message;
}

public class Dimensions
{
    public int Width;
    public int Height;
}

public class PaperRef
{
    public string Name;
    public Mode Type;
}

/// <summary>
/// Holds the same bank, class, index, rank and file path as PaperEntry, kept here in private
/// fields.
/// </summary>
public class CourseRecord
{
    /// <summary>
    /// Null until assigned.
    /// </summary>
    public List<string> Tags;
    private Difficulty difficulty;
    private int number;
    private string title;
    private LicenseState license;
    private PaperBank bank;
    private PaperClass paperClass;
    private int index;
    private int rank;
    private string filePath;
}

public class ProblemRecord
{
    private Difficulty difficulty;
    private int number;
    private string title;
    private Alignment alignment;
    private string answer;
}

public class ProblemDetail
{
    private Difficulty difficulty;
    private int number;
    private string title;
    private string description;
    private string input;
    private string output;
    private string sampleInput;
    private string sampleOutput;
    private Level level;
}

/// <summary>
/// Its fields are private, so ExtendedCourse cannot read them directly.
/// </summary>
public class Base
{
    private Difficulty difficulty;
    private ViewMode3 viewMode;
}

public class ExtendedCourse : Base
{
    public ItemCollection Course;
}

public class PaperInfo
{
    private string title;
    private string author;
    private string source;
    private string path;
    private int count;
    private Level level;
}

public class PaperRecord
{
    public int Number;
    /// <summary>
    /// Bank holds a Slot2, not a PaperBank value.
    /// </summary>
    public Slot2 Bank;
}

/// <summary>
/// All flags default to false and both limits to 0 until set.
/// </summary>
public class Permissions
{
    public bool CanRead;
    public bool CanWrite;
    public bool CanDelete;
    public bool CanAdmin;
    public int MaxItems;
    public int MaxSize;
}

public class ExamRecord
{
    public string Name;
    /// <summary>
    /// Defaults to Pending (0).
    /// </summary>
    public ExamStatus Status;
}

public class CourseDetail
{
    public List<string> Tags;
    private Difficulty difficulty;
    private int number;
    private string title;
    private string description;
    private string url;
}

public class CodeRecord
{
    private Difficulty difficulty;
    private int number;
    private int code;
}

public class PaperScoreRecord
{
    private Difficulty difficulty;
    private int number;
    private string title;
    private int score;
    private float rate;
    private string remark;
}
