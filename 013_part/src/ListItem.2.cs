/// <summary>
/// Index defaults to 0, which is also a valid first position.
/// </summary>
public class ListItem
{
    public int Index;
    public Item Item;
}
