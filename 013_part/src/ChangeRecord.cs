/// <summary>
/// Date is kept as text, not as a DateTime; Line and Column default to 0.
/// </summary>
public class ChangeRecord
{
    public int Id;
    public string Title;
    public int Line;
    public int Column;
    public string Author;
    public string Date;
    public string Description;
    public Attachment Attachment;
}
