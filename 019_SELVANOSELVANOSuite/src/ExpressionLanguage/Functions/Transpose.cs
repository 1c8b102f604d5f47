/*
 * Swaps the rows and columns of a dataset. Without a second parameter, each original column
 * becomes a row whose first cell, under the header "headers", holds the column name, and the
 * remaining headers are numbered column_1 onward. With a column name, that column's string cells
 * become the new headers and every other column becomes a row. A null dataset gives null.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class transpose : ExpressionFunctionBase
    {
        public transpose(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2)
        {
        }

        public override object evaluate()
        {
            // Parameters

            DataSet dataSet = getMandatoryParameter<DataSet>(0, true, true);
            if (dataSet == null) return null;
            string matrixColumn = getOptionalParameter<string>(1, null, false, false);

            if (string.IsNullOrEmpty(matrixColumn))
            {
                // Transpose dataset where new titles are introduced (column_1, column_2, etc.)
                string[] newHeaders = new string[dataSet.rowsCount() + 1];
                // There is one extra header for the column names, so a 3-row dataset gives the
                // headers headers, column_1, column_2 and column_3.
                newHeaders[0] = "headers";
                // Render new headers
                for (int i = 1; i < newHeaders.Length; i++)
                {
                    newHeaders[i] = "column_" + i;
                }

                DataSet transposedTable = new DataSet(newHeaders);
                // getCell takes the column index first and then the row index, so a dataset with
                // columns a and b over 3 rows yields two rows, each holding its column name
                // followed by its 3 cells.
                for (int i = 0; i < dataSet.columnsCount(); i++)
                {
                    // Get the cells in one column
                    object[] values = new object[dataSet.rowsCount() + 1];
                    values[0] = dataSet.getColumnName(i);
                    for (int j = 0; j < dataSet.rowsCount(); j++)
                    {
                        values[j + 1] = dataSet.getCell(i, j);
                    }

                    transposedTable.addRow(values);
                }

                return transposedTable;
            }
            else
            {
                // Transpose dataset where existing column is used as a headers

                // Convert the column to string array
                string[] newHeaders = new string[dataSet.rowsCount()];
                int newHeaderColumn = dataSet.getColumnNumber(matrixColumn);
                // getColumnNumber returns -1 for an unknown name, and that case is turned into an
                // error here.
                if (newHeaderColumn == -1) throw new Exception("Column with name \"" + matrixColumn + "\" not found in the dataset");
                for (int i = 0; i < newHeaders.Length; i++)
                {
                    object cell = dataSet.getCell(newHeaderColumn, i);
                    // Every cell in the header column must be a string, and a null cell also fails
                    // this test.
                    if (!(cell is string)) throw new Exception("Dataset contains data that cannot be converted to string. Column defined for transposed matrix headers must be strings.");
                    newHeaders[i] = (string)cell;
                }

                DataSet transposedTable = new DataSet(newHeaders);
                for (int i = 0; i < dataSet.columnsCount(); i++)
                {
                    // The header column itself is left out, and the names of the other columns are
                    // not written into the result. For example, a key column with cells x and y
                    // plus a column v with 1 and 2 gives the headers x and y and one row [1, 2].
                    if (i != newHeaderColumn)
                    {
                        // Get the cells in one column
                        object[] values = new object[dataSet.rowsCount()];
                        for (int j = 0; j < dataSet.rowsCount(); j++)
                        {
                            values[j] = dataSet.getCell(i, j);
                        }

                        transposedTable.addRow(values);
                    }
                }

                return transposedTable;
            }
        }

    }
}
