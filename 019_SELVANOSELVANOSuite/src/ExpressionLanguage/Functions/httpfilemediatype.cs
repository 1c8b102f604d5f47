/*
 * Fetches a URL and returns the response's ContentType header instead of its body. It uses the
 * same fallback as httpfiledata: one retry against the alternative URL when the first error
 * message contains "404". A null or empty URL gives an empty string without a request. Any failure
 * is logged at Information level and also gives an empty string.
 */
using System.Collections.Generic;
using System;
using System.Net;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /* Function for retrieving content type of file from the given url using HTTP protocol */
    public class httpfilemediatype : ExpressionFunctionBase
    {
        public httpfilemediatype(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 2)
        { }

        /* Parameter 0: Url
         * Parameter 1: Alternative url that is used when the first url returns 404 */
        public override object evaluate()
        {
            string url = getMandatoryParameter<string>(0, true, true);
            if (url == null || url == "") return "";
            // The alternative defaults to null here, and IsNullOrEmpty below treats null and empty
            // alike.
            string urlAlternative = getOptionalParameter<string>(1, null, true, true);

            try
            {
                /* Retrieve the response and return its content type */
                WebRequest req = WebRequest.Create(url);
                req.Credentials = CredentialCache.DefaultCredentials;
                WebResponse resp = null;
                try { resp = req.GetResponse(); }
                catch (Exception err)
                {
                    if (!err.Message.Contains("404") || string.IsNullOrEmpty(urlAlternative)) throw err;
                    req = WebRequest.Create(urlAlternative);
                    req.Credentials = CredentialCache.DefaultCredentials;
                    resp = req.GetResponse();
                }

                string mediaType = resp.ContentType;
                resp.Close();
                return mediaType;
            }
            catch (Exception err)
            {
                context.getLogger().writeLog("Getting file data type using http failed. Url=\"" + url + "\", " + err.Message, (LogLevel.Information));
            }
            return "";
        }
    }
}
