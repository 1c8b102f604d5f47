/*
 * Trims whitespace from text. With a second array parameter it instead strips any of the listed
 * phrases from both ends, again and again. Null or empty text is returned unchanged.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class trim : ExpressionFunctionBase
    {
        public trim(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2)
        {
        }

        public override object evaluate()
        {
            // Parameters
            string textString = getMandatoryParameter<string>(0, true, true);
            if (String.IsNullOrEmpty(textString)) return textString;

            // Trim whitespace
            string[] phraseArray = getOptionalArrayParameter<string>(1, false, false);
            if (phraseArray == null)
            {
                return textString.Trim();
            }

            // Trim given phrases
            bool stringTrimmed = false;
            // Passes repeat until one removes nothing. For example, "--a--" with the phrase "-"
            // becomes "-a-", then "a", and then stops.
            do
            {
                stringTrimmed = false;
                // Trim phrases from start
                for (int i = 0; i < phraseArray.Length; i++)
                {
                    // Empty phrases are skipped because StartsWith and EndsWith always match them,
                    // and the loop would then never end.
                    if (!String.IsNullOrEmpty(phraseArray[i]) && textString.StartsWith(phraseArray[i]))
                    {
                        textString = textString.Substring(phraseArray[i].Length);
                        stringTrimmed = true;
                    }
                }

                // Trim phrases from end
                for (int i = 0; i < phraseArray.Length; i++)
                {
                    if (!String.IsNullOrEmpty(phraseArray[i]) && textString.EndsWith(phraseArray[i]))
                    {
                        textString = textString.Substring(0, textString.Length - (phraseArray[i].Length));
                        stringTrimmed = true;
                    }
                }

            } while (stringTrimmed);
            
            return textString;
        }
    }
}
