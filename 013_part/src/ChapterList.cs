/*
 * Adds one public field to Base: a list of ItemCollection entries, null until assigned.
 */
using System.Collections.Generic;

public class ChapterList : Base
{
    public List<ItemCollection> ChapterItems;
}
