/// <summary>
/// Count defaults to 0 and Category defaults to Unknown.
/// </summary>
public class Summary
{
    public int Count;
    public Category Category;
    public string Text;
}
