/*
 * Splits a string on a separator into a DataArray, with an optional flag that drops empty entries;
 * null input returns null.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class stringtoarray:ExpressionFunctionBase
    {
        public stringtoarray(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 3)
        {
        }

        public override object evaluate()
        {
            string str = getMandatoryParameter<string>(0, true, true);
            if (str == null) return null;

            // The separator defaults to a comma and is matched as a whole string, not as a set of
            // characters.
            string seperator = getOptionalParameter<string>(1, ",", false, false);
            bool removeEmptyEntries = getOptionalParameter<bool>(2, false, false, true);

            // Example: "a,,b" gives a, "", b by default and a, b with the flag; an empty input
            // gives one empty entry, or none with the flag.
            return new DataArray(str.Split(new string[] { seperator }, removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None));
        }
    }
}
