/*
 * Combines an array of datasets into one by folding from the left: each step runs the Union
 * expression function through the expression engine on the result so far and the next dataset. An
 * empty array gives null, and a single dataset is returned unchanged.
 */
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class uniondatasetarray : ExpressionFunctionBase
    {
        public uniondatasetarray(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1)
        {
        }

        public override object evaluate()
        {
            DataSet[] datasetArray = getMandatoryArrayParameter<DataSet>(0, false, true);

            if (datasetArray.Length == 0) return null;

            DataSet combinedDataSet = datasetArray[0];
            for(int i=1; i<datasetArray.Length; i++)
            {
                // Do Union transformation to each dataset
                Dictionary<string, object> expressionArguments = new Dictionary<string, object>();
                expressionArguments.Add("dataset1", combinedDataSet);
                expressionArguments.Add("dataset2", datasetArray[i]);
                // The dictionary keys become the named parameters [dataset1] and [dataset2] in the
                // expression text.
                combinedDataSet = context.getExpressionEngine().evaluateExpression<DataSet>("Union([dataset1], [dataset2])", expressionArguments);
            }

            return combinedDataSet;
        }

    }
}
