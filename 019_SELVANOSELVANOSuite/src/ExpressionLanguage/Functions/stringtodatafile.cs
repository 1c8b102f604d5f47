/*
 * Encodes a string into bytes and wraps them in a DataFile, using a named encoding when a second
 * argument is given.
 */
using System;
using System.Collections.Generic;
using System.Text;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class stringtodatafile:ExpressionFunctionBase
    {
        public stringtodatafile(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 2)
        {
        }

        public override object evaluate()
        {
            string str = getMandatoryParameter<string>(0, true, true);
            // Null or empty input produces a zero-length DataFile before any encoding lookup, so
            // an invalid encoding name goes unreported in that case.
            if (String.IsNullOrEmpty(str)) return new DataFile(new byte[] { });

            System.Text.Encoding enc = null;
            if (getParametersCount() > 1)
            {
                string encoding = getMandatoryParameter<string>(1, false, false);
                try
                {
                    enc = System.Text.Encoding.GetEncoding(encoding);
                }
                catch (Exception e)
                {
                    // An unknown encoding name is reported with the name in the message and the
                    // original exception as the inner exception.
                    throw new Exception("Encoding \"" + encoding + "\" was not found", e);
                }
            }
            else
            {
                // Encoding.Default depends on the platform: the system code page on .NET
                // Framework, UTF-8 on .NET Core and later.
                enc = System.Text.Encoding.Default;
            }

            return new DataFile(enc.GetBytes(str));
        }
    }
}
