using System.Text.RegularExpressions;

namespace ZALSALIN.DocGen.Utility
{
    public static class RemoveWhiteSpace
    {
        /// <summary>
        /// Drops every whitespace character, so "My Project 1" becomes "MyProject1".
        /// </summary>
        public static string RemoveWhiteSpaceWithRegex(string text)
        {
            return Regex.Replace(text, @"\s+", "");
        }
    }
}
