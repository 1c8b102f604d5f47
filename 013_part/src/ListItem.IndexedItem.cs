/// <summary>
/// Index defaults to 0, which is also a valid first position.
/// </summary>
public partial class ListItem
{
    public int Index;
    public Item Item;
}
