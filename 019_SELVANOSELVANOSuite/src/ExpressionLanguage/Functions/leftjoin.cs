/*
 * Implements a left join by calling the expression language's rightjoin function with the two data
 * sets swapped. The join expression is passed through unchanged.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // LeftJoin
    public class leftjoin : ExpressionFunctionBase {

        public leftjoin(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, 3){}

        public override object evaluate() {
            DataSet dataSetLeft = getMandatoryParameter<DataSet>(0, true, true);
            DataSet dataSetRight = getMandatoryParameter<DataSet>(1, true, true);
            string expression = getMandatoryParameter<string>(2, false, false);

            // The inner expression sees only these three entries, not the caller's context
            // arguments, and refers to them by name in square brackets. Null data sets are passed
            // on unchanged.
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("leftDataSet", dataSetRight);
            args.Add("rightDataSet", dataSetLeft);
            args.Add("expression", expression);
            object evalObj = null;
            try {
                evalObj = context.getExpressionEngine().evaluateExpression<object>("rightjoin([leftDataSet], [rightDataSet], [expression])", args);
            } catch (Exception ex) {
                // Failures are wrapped with the text of the inner expression, and the original is
                // kept as the inner exception.
                throw new Exception("Error in function LeftJoin when evaluating expression: rightjoin([leftDataSet], [rightDataSet], [expression])", ex); 
            }
            return evalObj;
        }
    }
}
