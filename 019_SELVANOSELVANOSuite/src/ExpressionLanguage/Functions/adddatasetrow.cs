/*
 * Appends one row to an existing dataset and returns the same dataset it was given, changed in
 * place. Each parameter after the first becomes a cell value, in column order.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class adddatasetrow : ExpressionFunctionBase
    {
        public adddatasetrow(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, minimumNumberOfParameters: 2, maximumNumberOfParameters: int.MaxValue) { }

        public override Object evaluate()
        {
            DataSet dataSet = getMandatoryParameter<DataSet>(0, false, true);
            // The value count must match exactly: a dataset with three columns needs four
            // parameters in all, the dataset plus three values.
            if (dataSet.columnsCount() != getParametersCount() - 1)
                throw new Exception("Dataset has different number of columns (" + dataSet.columnsCount() + ") than in the added row (" + (getParametersCount() - 1) + ")");

            object[] newRow = new object[getParametersCount() - 1];
            for (int i = 1; i < getParametersCount(); i++)
            {
                newRow[i - 1] = getMandatoryParameter(i, true);
            }
            dataSet.addRow(newRow);
            return dataSet;
        }
    }
}
