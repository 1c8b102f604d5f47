/*
 * A static index from each PaperBank to its list of PageInfo pages; the dictionary is null until
 * assigned.
 */
using System.Collections.Generic;

internal class DocumentIndex
{
    public static Dictionary<PaperBank, List<PageInfo>> Pages;
}
