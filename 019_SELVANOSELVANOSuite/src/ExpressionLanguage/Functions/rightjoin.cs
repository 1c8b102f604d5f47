/*
 * Right outer join of two DataSets driven by a boolean condition expression. Every pair of left
 * and right rows is tested against the condition, with all cells of both rows exposed as named
 * variables, and each matching pair becomes a combined row. Afterwards each right row that never
 * matched is added with nulls in the left columns, while unmatched left rows are dropped. The
 * result's columns are the left columns followed by the right ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class rightjoin:ExpressionFunctionBase
    {
        public rightjoin(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, 3)
        {
        }

        public override object evaluate()
        {
            DataSet ds = getMandatoryParameter<DataSet>(0, true, true);
            DataSet rs = getMandatoryParameter<DataSet>(1, true, true);

            // Right join right set to left set
            if (ds == null) return rs;
            // Right join left set to right set
            if (rs == null) return ds;

            // Create the new dataset with all the columns
            string condition = getMandatoryParameter<string>(2, false, false);
            List<string> columns = new List<string>(ds.getColumns());
            columns.AddRange(rs.getColumns());

            // Column names must be unique across both sets, because each name is both a variable
            // key in the per-pair dictionary and a column of the result; a shared name throws here
            // rather than inside Dictionary.Add.
            if (columns.Distinct().Count() < columns.Count())
            {
                throw new Exception("Datasets contains same columns in LeftJoin/RightJoin. Columns: " + String.Join(", ", columns.ToArray()));
            }

            DataSet data = new DataSet(columns.ToArray());
            // One flag per right row records whether it matched at least one left row, which
            // decides what the unmatched pass adds.
            bool[] rRowsAdded = new bool[rs.rowsCount()];

            // Check all combinations and copy those which match the condition,
            // starting from the left set
            for (int i = 0; i < ds.rowsCount(); i++) // iterate left dataset rows
            {
                // Every combination is tested, so the work grows with left rows times right rows,
                // and the condition is evaluated once per pair.
                for (int j = 0; j < rs.rowsCount(); j++) // iterate right dataset rows
                {
                    // This local dictionary holds only the cells of the current pair, keyed by
                    // column name, and it is the only variable set the condition sees.
                    Dictionary<string, object> contextArguments = new Dictionary<string, object>();
                    for(int k=0; k < ds.columnsCount(); k++)
                    {
                        contextArguments.Add(ds.getColumnName(k), ds.getCell(k, i));
                    }
                    for (int k = 0; k < rs.columnsCount(); k++)
                    {
                        contextArguments.Add(rs.getColumnName(k), rs.getCell(k, j));
                    }
                    // Example: with 2 left rows, 3 right rows and matches (left 0, right 1) and
                    // (left 1, right 1), this emits two combined rows, and the later pass adds
                    // right rows 0 and 2 padded with nulls, for four rows in total.
                    if (this.context.getExpressionEngine().evaluateExpression<bool>(condition, contextArguments)) {

                        // Copy the combination
                        object[] newData = new object[ds.columnsCount() + rs.columnsCount()];
                        for (int k = 0; k < ds.columnsCount(); k++)
                        {
                            newData[k] = ds.getCell(k, i);
                        }
                        for (int k = 0; k < rs.columnsCount(); k++)
                        {
                            newData[k + ds.columnsCount()] = rs.getCell(k, j);
                        }
                        data.addRow(newData);

                        // Mark that this r-row matched
                        rRowsAdded[j] = true;
                    }
                }
            }

            // Check which r-rows were not matched and copy them
            for (int i = 0; i < rs.rowsCount(); i++)
            {
                // Unmatched right rows are appended after all matched rows, in their original
                // order.
                if (!rRowsAdded[i])
                {
                    // Copy this row
                    object[] newData = new object[ds.columnsCount() + rs.columnsCount()];
                    for (int k = 0; k < ds.columnsCount(); k++)
                    {
                        newData[k] = null;
                    }
                    for (int k = 0; k < rs.columnsCount(); k++)
                    {
                        newData[k + ds.columnsCount()] = rs.getCell(k, i);
                    }
                    data.addRow(newData);
                }
            }

            return data;
        }
    }
}
