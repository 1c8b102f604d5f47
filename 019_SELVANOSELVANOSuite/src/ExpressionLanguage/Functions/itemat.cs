/*
 * Returns one element of an array argument by zero-based position, giving null instead of an error
 * when that position cannot be read.
 */
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // ItemAt(array, index)
    // Returns the item on position "index" from the array. If not found, null is returned.
    public class itemat : ExpressionFunctionBase {

        public itemat(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, 2){}

        public override object evaluate() {
            DataArray arr = getMandatoryArrayParameter(0, true);
            int index = getMandatoryParameter<int>(1, false, true);

            // A negative index or a missing array gives null.
            if (index < 0 || arr == null) {
                return null;
            }
            // With three items, only indexes 0 to 2 reach getItem; index 3 or higher returns null
            // here.
            if (arr.count() <= index) {
                return null;
            }

            return arr.getItem(index);
        }
    }
}
