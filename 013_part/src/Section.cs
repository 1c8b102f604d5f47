/// <summary>
/// Groups a float score with an array of item strings.
/// </summary>
public class Section
{
    public float Score;
    public string[] Items;
}
