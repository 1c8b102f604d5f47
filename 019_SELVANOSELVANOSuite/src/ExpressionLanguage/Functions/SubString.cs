/*
 * Implements substring over text with a zero-based start and an optional length. It returns empty
 * text instead of throwing when the start lies past the end, and it clips a length that runs past
 * the end.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class substring : ExpressionFunctionBase
    {
        public substring(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 3)
        {
        }

        public override object evaluate()
        {
            // Parameters
            string textString = getMandatoryParameter<string>(0, true, true);
            if (String.IsNullOrEmpty(textString)) return textString;

            int startingPosition = getMandatoryParameter<int>(1, false, true);
            // A start equal to or beyond the text length gives "", for example "abc" with start 3.
            if (textString.Length <= startingPosition) return "";

            // Wihtout length parameter
            if (getParametersCount() == 2)
            {
                return textString.Substring(startingPosition);
            }

            // With length parameter
            int length = getMandatoryParameter<int>(2, false, true);
            // For example, "abcdef" with start 4 and length 5 overruns (4 + 5 = 9 > 6), so the
            // rest of the text, "ef", is returned.
            if (textString.Length < (startingPosition + length))
            {
                return textString.Substring(startingPosition);
            }
            return textString.Substring(startingPosition, length);


        }
    }
}
