/*
 * Downloads the body at a URL into a byte array and wraps it in a DataFile. If the first request
 * fails with an error whose message contains "404" and an alternative URL is given, that URL is
 * requested once instead. Any other failure, including a failing alternative, is logged at
 * Information level, and a DataFile with null bytes is returned rather than an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /* Function for retrieving file from given url using HTTP protocol */
    public class httpfiledata : ExpressionFunctionBase
    {
        public httpfiledata(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 2)
        { }

        /* Parameter 0: Url
         * Parameter 1: Alternative url that is used when the first url returns 404 */
        public override object evaluate()
        {
            string url = getMandatoryParameter<string>(0, true, true);
            string urlAlternative = getOptionalParameter<string>(1, "", true, true);

            // An empty or null URL returns null itself, not an empty DataFile.
            if (string.IsNullOrEmpty(url)) return null;
            byte[] bytes = null;

            try
            {
                /* Retrieve file and return it as a byte array */
                WebRequest req = WebRequest.Create(url);
                // Requests carry the credentials of the current security context, and the
                // alternative request gets the same.
                req.Credentials = CredentialCache.DefaultCredentials;
                WebResponse resp = null;
                try { resp = req.GetResponse(); }
                catch (Exception err) {
                    if (!err.Message.Contains("404") || string.IsNullOrEmpty(urlAlternative)) throw err;
                    req = WebRequest.Create(urlAlternative);
                    req.Credentials = CredentialCache.DefaultCredentials;
                    resp = req.GetResponse();
                }

                Stream str1 = resp.GetResponseStream();
                using (MemoryStream mstream = new MemoryStream())
                {
                    str1.CopyTo(mstream);
                    bytes = mstream.ToArray();
                }
                resp.Close();
            }
            catch (Exception err) {
                context.getLogger().writeLog("Getting data using http failed. Url=\"" + url + "\", " + err.Message, (LogLevel.Information));
            }
            
            return new DataFile(bytes);
        }
    }
}
