using System;
using System.Collections.Generic;
using System.Linq;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Returns a dataset without the named columns; unknown names are ignored.
    /// </summary>
    public class removecolumns:ExpressionFunctionBase
    {
        public removecolumns(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, 2)
        {
        }

        public override object evaluate()
        {
            DataSet ds = getMandatoryParameter<DataSet>(0, true, true);
            // A null dataset passes through as null.
            if (ds == null) return null;
            List<string> newColumns = new List<string>(ds.getColumns());
            string[] colsToRemove = getMandatoryArrayParameter<string>(1, false, true);

            // Nothing to remove
            if (colsToRemove == null || colsToRemove.Length == 0) return ds;

            // Remove the columns
            foreach(string colToRemove in colsToRemove) {
                // List.Remove drops only the first match, which is enough because dataset column
                // names are expected to be unique.
                newColumns.Remove(colToRemove);
            }

            // A dataset with no columns is not allowed, so removing every column is an error
            // rather than an empty result.
            if (newColumns.Count == 0) {
                throw new Exception("Tried to remove all columns from a dataset; dataset must have at least one column");
            }

            // Return early: nothing really happened, so nothing to copy
            if (newColumns.Count == ds.columnsCount()) return ds;

            // Create the new Dataset
            DataSet newDataSet = new DataSet(newColumns.ToArray());
            for (int i = 0; i < ds.rowsCount(); i++) // for each row
            {
                object[] data = ds.getRow(i).getData();

                object[] newData = new object[newColumns.Count];

                int colCounter = 0; // Column counter at the new DataSet
                // Walks the old columns in order while colCounter tracks the next kept column;
                // this works because newColumns keeps the original column order.
                for (int j = 0; j < ds.columnsCount(); j++) // for each column
                {
                    if (newColumns[colCounter] == ds.getColumnName(j))
                    {
                        // Column found, copy data
                        newData[colCounter] = ds.getCell(j, i);
                        colCounter++;
                    }

                    // Stops once every kept column is filled, skipping trailing removed columns.
                    if (colCounter >= newColumns.Count) break;
                }

                // Add the copied row, which does not have the deleted column(s)
                newDataSet.addRow(newData);
            }
            return newDataSet;
        }
    }
}
