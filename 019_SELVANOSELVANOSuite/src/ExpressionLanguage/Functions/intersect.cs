/*
 * Makes data set intersection available to expressions by passing the second set to the first
 * set's intersect method.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // Intersect
    public class intersect : ExpressionFunctionBase {

        public intersect(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, 2){}

        public override object evaluate() {
            DataSet dataSet1 = getMandatoryParameter<DataSet>(0, true, true);
            DataSet dataSet2 = getMandatoryParameter<DataSet>(1, true, true);
            // If either side is missing, the result is null rather than an empty set, and nothing
            // is computed.
            if (dataSet1 == null || dataSet2 == null) {
                return null;
            }
            
            return dataSet1.intersect(dataSet2);
        }
    }
}
