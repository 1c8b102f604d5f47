/*
 * Parses a string into a DateTime returned in UTC. With extra arguments, the string must match one
 * of the given custom formats exactly; otherwise it is parsed as an XML date. A boolean second
 * argument, true by default, decides whether a value without zone information is read as local
 * time or as UTC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using System.Xml;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class stringtodate:ExpressionFunctionBase
    {
        public stringtodate(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 3)
        {
        }

        public override object evaluate()
        {
            string str = getMandatoryParameter<string>(0, true, true);
            // Null or empty input returns null rather than throwing.
            if (String.IsNullOrEmpty(str)) return null;

            bool local = getOptionalParameter<bool>(1, true, false, true);

            if (getParametersCount() > 2) {
                // Custom date formats
                List<string> formats = new List<string>();
                for (int i = 2; i < getParametersCount(); i++) { 
                    object dform = getMandatoryParameter<object>(i, false, true);
                    // Collecting formats stops at the first null argument, so any formats after it
                    // are ignored.
                    if (dform == null) break;
                    if(!(dform is string)) throw new Exception(i+". parameter (dateformat) must be of type string in StringToDate function");
                    formats.Add(getMandatoryParameter<string>(i, false, false));
                }

                DateTime result;

                for (int i = 0; i < formats.Count; i++) {
                    // Formats are tried in argument order and the first exact match wins; parsing
                    // uses the invariant culture, so month and day names must be English.
                    if (DateTime.TryParseExact(str, formats[i], CultureInfo.InvariantCulture, local ? DateTimeStyles.AssumeLocal : DateTimeStyles.AssumeUniversal, out result)) {
                        // ToUniversalTime converts the parsed value, so the result is UTC
                        // whichever zone was assumed.
                        return result.ToUniversalTime();
                    }
                }

                // When no format matches, the message lists every format that was tried.
                throw new Exception("Value \"" + str + "\" cannot be converted to date using any of the provided date formats (" + String.Join(", ", formats) + ") in StringToDate function");
            }

            DateTime result2;
            try
            {
                // XmlConvert accepts XML Schema date forms; failures are rethrown with the value
                // in the message and the parser's exception as the inner exception.
                result2 = XmlConvert.ToDateTime(str, local ? XmlDateTimeSerializationMode.Local : XmlDateTimeSerializationMode.Utc);
            }
            catch (Exception e)
            {
                throw new Exception("Value \"" + str + "\" cannot be converted to date using XML date formatting in StringToDate function", e);
            }

            return result2.ToUniversalTime();
        }
    }
}
