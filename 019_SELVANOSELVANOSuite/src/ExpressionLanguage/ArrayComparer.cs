/*
 * Lets any IComparer<object> consumer, such as a sort, order mixed values by passing each pair
 * unchanged to compareObjects.
 */
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage {
    public class ArrayComparer : IComparer<object> {
        public int Compare(object object1, object object2) {
            return WebServicesExtensions.QPRWSECommonFunctions.compareObjects(object1, object2);
        }
    }
}
