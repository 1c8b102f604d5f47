/// <summary>
/// Static string slots: one private base value and six public ones, all declared without
/// initializers, so each is null until assigned.
/// </summary>
public class Constants
{
    private static string baseValue;
    public static string Value1;
    public static string Value2;
    public static string Value3;
    public static string Value4;
    public static string Value5;
    public static string Value6;
} // Constants
