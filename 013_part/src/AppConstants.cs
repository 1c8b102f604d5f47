/*
 * Two shared static strings that start empty and can be overwritten from anywhere.
 */
using System.Windows.Forms;

public class AppConstants
{
    public static string PrimaryText = "";
    public static string SecondaryText = "";
}
