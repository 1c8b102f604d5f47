/*
 * Finds the last position of one string inside another, optionally searching backward from a start
 * index. Returns -1 when either string is missing.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // LastIndexOf
    public class lastindexof : ExpressionFunctionBase {

        public lastindexof(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, 3){}

        public override object evaluate() {
            string str1 = getMandatoryParameter<string>(0, true, true);
            if (str1 == null) {
                return -1;
            }
            string str2 = getMandatoryParameter<string>(1, true, true);
            if (str2 == null) {
                return -1;
            }
            // int.MinValue marks the optional start index as absent, so any other negative value
            // is an error.
            int startIndex = getOptionalParameter<int>(2, int.MinValue, false, true);
            if (startIndex < 0 && startIndex != int.MinValue) {
                throw new Exception("Start index must not be a negative number in LastIndexOf");
            }

            // A start beyond the string's length falls back to searching the whole string.
            // Example: "bc" in "abcabc" from start 3 finds 1, not 4, because the match must end at
            // or before index 3.
            if (startIndex == int.MinValue || startIndex > str1.Length) {
                return str1.LastIndexOf(str2);
            } else {
                return str1.LastIndexOf(str2, startIndex);
            }
        }
    }
}
