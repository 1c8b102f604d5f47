/// <summary>
/// Priority defaults to Low (0) when it is not set.
/// </summary>
internal class ResultEntry
{
    public string Message;
    public Priority Priority;
}
