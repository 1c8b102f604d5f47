/// <summary>
/// A Base subclass that adds a single private summary string, null until assigned.
/// </summary>
public class BookSummary : Base
{
    private string summary;
}
