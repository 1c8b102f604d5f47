/*
 * URL-encodes text with WebUtility.UrlEncode, so "a b&c" becomes "a+b%26c". Null or empty text is
 * returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Net;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class urlencode : ExpressionFunctionBase
    {
        public urlencode(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1)
        {
        }

        public override object evaluate()
        {
            string textString = getMandatoryParameter<string>(0, true, true);
            if (String.IsNullOrEmpty(textString)) return textString;
            
            // Spaces become + rather than %20, which is the form used in query strings and form
            // data.
            return WebUtility.UrlEncode(textString);
        }
    }
}
