/*
 * Holds application-wide static state: a main form reference, the current bank, class, index and
 * slot, and a string-keyed Color map.
 */
using System.Collections.Generic;
using System.Drawing;

public class AppState
{
    private static MainForm mainForm;
    public static PaperBank CurrentBank;
    public static PaperClass CurrentClass;
    public static int CurrentIndex;
    public static Slot2 CurrentSlot;
    private static Dictionary<string, Color> colors;
}
