/*
 * Filters the rows of a dataset with a boolean expression evaluated once per row. It returns a new
 * dataset with the same columns that holds the kept rows in their original order. A null dataset
 * gives null.
 */
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class where : ExpressionFunctionBase
    {
        public where(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2)
        {
        }

        public override object evaluate()
        {
            DataSet dataSet = getMandatoryParameter<DataSet>(0, true, true);
            if (dataSet == null) return null;
            string expression = getMandatoryParameter<string>(1, false, false);

            // Do transformation
            DataSet returnDataSet = new DataSet(dataSet.getColumns());

            for (int i = 0; i < dataSet.rowsCount(); i++)
            {
                DataSetRow dataSetRow = dataSet.getRow(i);

                // Each row gets a fresh dictionary, so no argument value carries over from one row
                // to the next.
                Dictionary<string, object> expressionArguments = new Dictionary<string, object>();
                // Add context arguments to expression
                foreach (string contextArgument in this.contextArguments.Keys)
                {
                    expressionArguments[contextArgument] = this.contextArguments[contextArgument];
                }
                expressionArguments["rowordernumber"] = i;    // Zero based index number of the row in dataset

                // Create named parameters for each column value that can be used in expression
                for (int columnI = 0; columnI < dataSet.columnsCount(); columnI++)
                {
                    // Column values are added last, so a column named like a context argument or
                    // like "rowordernumber" hides that argument from the expression. For example,
                    // a row whose amount column is 5 is kept by the expression [amount] > 3.
                    expressionArguments[dataSet.getColumnName(columnI)] = dataSetRow.getCell(columnI);
                }

                bool keepRow = context.getExpressionEngine().evaluateExpression<bool>(expression, expressionArguments);
                if (keepRow)
                {
                    // Keep the row
                    dataSet.getRow(i).copyRow(returnDataSet);
                }

            }

            return returnDataSet;
        }
    }
}
