/*
 * Adds one public field to Base: a list of bookmark strings that callers may edit or replace.
 */
using System.Collections.Generic;

public class BookmarkList : Base
{
    public List<string> Bookmarks;
}
