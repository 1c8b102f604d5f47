/// <summary>
/// All fields are private and default to 0 or null until they are set.
/// </summary>
public class TaskRecord
{
    private Options options;
    private int id;
    private string name;
    private int start;
    private int end;
    private string path;
}
