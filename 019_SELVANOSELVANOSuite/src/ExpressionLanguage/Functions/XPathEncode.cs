/*
 * Turns text into an XPath string literal. Text without quote characters is simply wrapped in
 * single quotes. Text with quotes becomes a concat() call in which each quote is written as its
 * own literal inside the other kind of quote, because XPath 1.0 literals have no escape syntax.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class xpathencode : ExpressionFunctionBase
    {
        public xpathencode(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1)
        {
        }

        public override object evaluate()
        {
            string source = getMandatoryParameter<string>(0, true, true);
            if (string.IsNullOrEmpty(source)) return source;

            string escaped = string.Empty;
            char[] quote = new char[] { '\'', '"' };
            int i = source.IndexOfAny(quote);
            if (i == -1)
            {
                escaped = "'" + source + "'";
            }
            else
            {
                escaped = "concat(";
                // Each pass emits the text before the next quote, then the quote itself, and then
                // drops both from source. For example, it's yields concat('it', "'", 's').
                while (i != -1)
                {
                    String substring = source.Substring(0, i);
                    escaped = escaped + "'" + substring + "', ";
                    if (source.Substring(i, 1) == "'")
                    {
                        escaped += "\"'\", ";
                    }
                    else
                    {
                        escaped += "'\"', ";
                    }
                    source = source.Substring(i + 1, source.Length - i - 1); // chop the string
                    i = source.IndexOfAny(quote);
                }
                escaped = escaped + "'" + source + "')";
            }
            return escaped;
        }
    }
}
