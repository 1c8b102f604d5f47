/*
 * Expands each row of a DataSet into several rows by evaluating an expression per row that must
 * yield an array. The result has all the original columns plus one new column. Each array element
 * produces a copy of the row's cells with that element in the new column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class split:ExpressionFunctionBase
    {
        public split(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, 3)
        {
        }

        public override object evaluate()
        {
            DataSet ds = getMandatoryParameter<DataSet>(0, true, true);
            if (ds == null) return null;
            string column = getMandatoryParameter<string>(1, false, false);
            string exp = getMandatoryParameter<string>(2, false, false);
            List<string> ncs = new List<string>(ds.getColumns());
            ncs.Add(column);

            DataSet newDS = new DataSet(ncs.ToArray());
            // Iterate rows and evaluate the expression to the given column  
            for (int i = 0; i < ds.rowsCount(); i++)
            {
                object[] data = ds.getRow(i).getData();
                // Each row's cells are exposed to the expression as variables named after their
                // columns.
                Dictionary<string, object> variables = new Dictionary<string, object>();
                for (int j = 0; j < data.Length; j++)
                {
                    variables.Add(ds.getColumnName(j), data[j]);
                }
                object value = context.getExpressionEngine().evaluateExpression<object>(exp, variables);
                // A null result drops the row; any other value that is not an array throws.
                if (value != null) {
                    if (!(value is DataArray)) throw new Exception("Split expression \""+exp+"\" was not evaluated to array");

                    object[] vals = (((DataArray)value).getData()).ToArray();
                    // Example: a row with cells (1, "a") whose expression yields ["x","y","z"]
                    // becomes three rows (1, "a", "x"), (1, "a", "y") and (1, "a", "z"); an empty
                    // array produces no rows for it.
                    for (int j = 0; j < vals.Length; j++)
                    {
                        object[] newRow = new object[ds.columnsCount() + 1];
                        for (int j2 = 0; j2 < data.Length; j2++)
                        {
                            newRow[j2] = data[j2];
                        }
                        // The new value goes into the last slot, at index columnsCount, which
                        // matches the column appended to ncs.
                        newRow[ds.columnsCount()] = vals[j];
                        newDS.addRow(newRow);
                    }
                }
            }
            return newDS;
        }
    }
}
