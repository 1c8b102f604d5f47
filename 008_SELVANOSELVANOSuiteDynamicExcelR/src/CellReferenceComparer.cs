/*
 * Orders cell references by position: each reference is split into a row number and a column
 * number, and rows decide first, so sorting walks a sheet top to bottom, left to right.
 */
using System.Collections.Generic;
using OpenXmlPowerTools;

namespace SELVANO.SELVANOSuite.DynamicExcelReports
{
    public class CellReferenceComparer : IComparer<string>
    {
        public int Compare(string ref1, string ref2)
        {
            uint row1Number = DynamicExcelReportsContext.getRowNumber(ref1);
            uint column1Number = (uint)WorksheetAccessor.GetColumnNumber(ref1);
            uint row2Number = DynamicExcelReportsContext.getRowNumber(ref2);
            uint column2Number = (uint)WorksheetAccessor.GetColumnNumber(ref2);
            
            // Column only breaks ties between equal rows, so B1 sorts before A2.
            if (row1Number > row2Number) return 1;
            if (row1Number < row2Number) return -1;
            if (column1Number > column2Number) return 1;
            if (column1Number < column2Number) return -1;
            return 0;

        }
    }
}
