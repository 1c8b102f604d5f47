/*
 * Static style storage: a path string and a string-to-string dictionary, both null until assigned.
 */
using System.Collections.Generic;

internal class StyleCache
{
    private static string stylePath;
    private static Dictionary<string, string> styles;
}
