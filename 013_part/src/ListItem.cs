public partial class ListItem
{
    /// <summary>
    /// Every field is public, so any caller can read or change it directly.
    /// </summary>
    public int Id;
    public string Name;
    public int Count;
    public float Score;
    public string Author;
    public string Source;
    public string Remark;
    public Priority Priority;
}
