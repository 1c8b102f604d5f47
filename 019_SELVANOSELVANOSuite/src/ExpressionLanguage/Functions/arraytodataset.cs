/*
 * Turns an array into a one-column dataset, with the column named by the second parameter and one
 * row per item in array order.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class arraytodataset : ExpressionFunctionBase
    {
        public arraytodataset(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

        public override Object evaluate()
        {
            DataArray arr = getMandatoryArrayParameter(0, true);
            // A null array gives null, while an empty array gives a dataset with the column and no
            // rows.
            if (arr == null)
                return null;
            string columnName = getMandatoryParameter<string>(1, false, false);

            DataSet ds = new DataSet(new string[] { columnName });

            for (int i = 0; i < arr.count(); i++)
            {
                object[] row = new object[] { arr.getItem(i) };
                ds.addRow(row);
            }
            return ds;
        }
    }
}
