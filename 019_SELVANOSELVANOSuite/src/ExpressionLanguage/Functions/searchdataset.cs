/*
 * Filters a DataSet down to the rows whose searchString check succeeds for a query string, and
 * returns them in a new DataSet with the same columns.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class searchdataset : ExpressionFunctionBase
    {
        public searchdataset(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, 3)
        {
        }

        public override object evaluate()
        {
            DataSet ds = getMandatoryParameter<DataSet>(0, true, true);
            if (ds == null) return null;

            string query = getMandatoryParameter<string>(1, true, true);
            // A null or empty query returns the input DataSet object itself rather than a filtered
            // copy, so callers may get back the same instance.
            if (String.IsNullOrEmpty(query)) return ds;

            // The format defaults to "yyyy-MM-dd" and is passed unchanged to each row's
            // searchString call.
            string format = getOptionalParameter<string>(2, "yyyy-MM-dd", false, false);

            // Generate a copy of the dataset
            DataSet newDS = new DataSet(ds.getColumns());

            // Loop through the rows
            for (int i = 0; i < ds.rowsCount(); i++)
            {
                // copyRow appends each matching row to the new set, in the rows' original order.
                if (ds.getRow(i).searchString(query, format))
                {
                    // Copy the row to the result data set
                    ds.getRow(i).copyRow(newDS);
                }
            }
            return newDS;
        }
    }
}
