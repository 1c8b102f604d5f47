/*
 * Appends one line of text to a file and reports write failures according to an error mode. It
 * takes the line, the file path and an optional mode of "1", "2" or "3", where "1" is the default.
 * A null line or an empty path writes nothing and returns "".
 */
using System;
using System.Collections.Generic;
using System.IO;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class usagelog : ExpressionFunctionBase
    {
        public usagelog(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 3)
        {
        }

        public override object evaluate()
        {
            // Log line
            string logLine = getMandatoryParameter<string>(0, true, true);
            if (logLine == null) return "";

            // Log file
            string logFile = getMandatoryParameter<string>(1, true, true);
            if (String.IsNullOrEmpty(logFile)) return "";

            // Error mode
            string errorMode = getOptionalParameter<string>(2, "1", false, false);
            // The mode is checked before writing, so an invalid mode throws even when the write
            // would succeed.
            if (errorMode != "1" && errorMode != "2" && errorMode != "3")
            {
                throw new Exception("Error mode must be 1, 2 or 3 in UsageLog");
            }

            try
            {
                // File.AppendText creates the file if it is missing, and the using block closes
                // the file after each line.
                using (StreamWriter outputFile = File.AppendText(logFile))
                {
                    outputFile.WriteLine(logLine);
                }
            }
            catch (Exception e)
            {
                // Mode 1 swallows the failure, mode 2 returns its message as the result, and mode
                // 3 throws with the original exception as the inner one.
                if (errorMode == "1")
                {
                    return "";
                }
                else if (errorMode == "2")
                {
                    return e.Message;
                }
                else
                {
                    // 3
                    throw new Exception("Error in writing file \"" + logFile + "\" in function UsageLog", e);
                }
            }


            return "";
        }
    }
}
