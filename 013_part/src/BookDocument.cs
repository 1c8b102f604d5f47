/*
 * Adds one public field to Base: a list of ArchiveItem chapters that callers may read or replace.
 */
using System.Collections.Generic;

public class BookDocument : Base
{
    public List<ArchiveItem> Chapters;
}
