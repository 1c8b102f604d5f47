// Stand-in for OpenXmlPowerTools (not served on the NuGet feed): the column-letter helpers of
// WorksheetAccessor that 008's Excel reports call.
using System;

namespace OpenXmlPowerTools
{
    public static class WorksheetAccessor
    {
        /// <summary>
        /// The 1-based column number of a cell reference or column id: "A1" gives 1, "AB12" 28.
        /// Characters other than letters (row digits, '$') are skipped.
        /// </summary>
        public static int GetColumnNumber(string cellReference)
        {
            int number = 0;
            foreach (char c in cellReference)
            {
                if (char.IsDigit(c))
                    break;
                if (char.IsLetter(c))
                    number = number * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
            }
            return number;
        }

        /// <summary>
        /// The column id of a 1-based column number: 1 gives "A", 28 "AB".
        /// </summary>
        public static string GetColumnId(int columnNumber)
        {
            string id = "";
            while (columnNumber > 0)
            {
                int rest = (columnNumber - 1) % 26;
                id = (char)('A' + rest) + id;
                columnNumber = (columnNumber - 1) / 26;
            }
            return id;
        }
    }
}
