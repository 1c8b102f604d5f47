/*
 * Escapes or decodes a string for a target format chosen by name, and can repeat the transform for
 * several rounds. evaluate reads the input, the format name (default javascript) and the round
 * count (default 1), then checks the name against ESCAPINGS. It then applies the matching
 * transform once per round. The json case also runs escapeJsonControlChars after quoting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class escape : ExpressionFunctionBase
    {
        private static String[] ESCAPINGS = new String[] {"json", "javascript", "qprws", "javascript", "xml", "expression", "uri",
                    "url", "html", "uridecode", "urldecode", "htmldecode"};

        private static string escapeJsonControlChars(string s)
        {
            var sb = new System.Text.StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        public escape(IFunctionArguments args, IContextManager context, IDictionary<string, Object> contextArguments)
            : base(args, context, contextArguments, 1, 3)
        {

        }

        public override Object evaluate()
        {
            string input = getMandatoryParameter<string>(0, true, true);
            // Null or empty input returns at once, before the format name is read, so a bad name
            // is not reported for empty input.
            if (String.IsNullOrEmpty(input))
                return input;
            string escaping = getOptionalParameter<string>(1, "javascript", false, false);
            escaping = escaping.ToLower();
            if (!String.Join(",", ESCAPINGS).Contains(escaping))
                throw new Exception("Escaping must be one of the following: " + String.Join(", ", ESCAPINGS));
            int escapingRounds = getOptionalParameter<int>(2, 1, false, true);
            
            // Each round works on the previous round's output, so rounds compound: with qprws a
            // single quote becomes \" after one round and \\\" after two. A count of zero or less
            // leaves the input as it was.
            for (int i = 0; i < escapingRounds; i++)
            {
                switch (escaping)
                {
                    case "json":
                        // Backslashes are doubled before quotes are escaped; in the other order,
                        // the backslash put before each quote would itself be doubled. Control
                        // characters are handled last, so the backslashes they add stay single in
                        // this round.
                        input = escapeJsonControlChars(input.Replace("\\", "\\\\").Replace("\"", "\\\""));
                        break;
                    case "qprws":
                        input = input.Replace("\\", "\\\\").Replace("\"", "\\\"");
                        break;
                    case "javascript":
                        input = input.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\'", "\\'");
                        break;

                    case "xml":
                        input = SecurityElement.Escape(input);
                        break;
                    case "expression":
                        input = input.Replace("\\", "\\\\").Replace("'", "\\'");
                        break;
                    case "uri":
                    case "url":
                        // WebUtility.UrlEncode writes a space as '+', which the urldecode case
                        // turns back into a space.
                        input = WebUtility.UrlEncode(input);
                        break;
                    case "html":
                        input = WebUtility.HtmlEncode(input);
                        break;

                    case "uridecode":
                    case "urldecode":
                        input = WebUtility.UrlDecode(input);
                        break;
                    case "htmldecode":
                        input = WebUtility.HtmlDecode(input);
                        break;

                }
            }

            return input;

        }

    }
}
