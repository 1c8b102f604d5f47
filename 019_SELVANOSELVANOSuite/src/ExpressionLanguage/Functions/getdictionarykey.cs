/*
 * Looks up a key in a string-keyed dictionary and returns its value, even when that stored value
 * is null. A missing key returns the optional fallback, and because the fallback defaults to null,
 * a missing key with no fallback or a null one throws.
 */
using System.Collections.Generic;
using System;
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class getdictionarykey : ExpressionFunctionBase
	{
		public getdictionarykey(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 2, 3)
		{
		}

		public override object evaluate()
        {
            Dictionary<string, object> files = getMandatoryParameter<Dictionary<string, object>>(0, false, true);
            string extensionWithDot = getMandatoryParameter<string>(1, false, false);
            object notFoundValue = getOptionalParameter<object>(2, null, false, true);

            if (files.ContainsKey(extensionWithDot)) return files[extensionWithDot];
            if (notFoundValue != null) return notFoundValue;
            throw new Exception("Key \"" + extensionWithDot + "\" was not found from the dictionary");
		}
	}
}
