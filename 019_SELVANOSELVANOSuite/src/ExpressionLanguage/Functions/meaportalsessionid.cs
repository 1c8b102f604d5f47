/*
 * Logs in to a portal by posting a form with a user name and password, then extracts a session id
 * from the reply. The id is searched for as "SES=" first in the response body and then in the
 * Set-Cookie header. It ends at the next '&', or at the next ';' if there is no '&'.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.WebPortal.Core.src.WebPortalExpressionFunctions;
using System.ServiceModel;
using System.Net;
using System.IO;
using System.Data;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // MEAPortalSessionId(url, username, password)
    // Function logins to Mea portal server and returns the session id. 
    public class meaportalsessionid : ExpressionFunctionBase {

        public meaportalsessionid(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, 3){}

        public override object evaluate() {
            // Get All the Parameters Passed
            string strLoginURL = getMandatoryParameter<string>(0, false, false);
            string strUserName = getMandatoryParameter<string>(1, false, true);
            string strPassword = getMandatoryParameter<string>(2, false, true);

            string strHTML = null;
            string strHeader = null;

            // Parsing the Parameters in Byte
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes("FLS=1&USR=" + Uri.EscapeDataString(strUserName ?? "") + "&PWD=" + Uri.EscapeDataString(strPassword ?? "") + "&Login=Login");

            // Creating WebRequest
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(strLoginURL);

            // Setting Credentials
            httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            // The form values are escaped with Uri.EscapeDataString, and null is treated as empty,
            // so the body is plain ASCII. Its byte length is therefore the content length, which
            // must be set before the request stream is opened.
            httpWebRequest.ContentLength = bytes.Length;
            try {
                using (Stream stream = httpWebRequest.GetRequestStream()) {
                    stream.Write(bytes, 0, bytes.Length);
                }

                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                // set the Contents of the HTML
                strHTML = new StreamReader(httpWebResponse.GetResponseStream()).ReadToEnd();

                // set the Contents of the header data
                strHeader = httpWebResponse.Headers.Get("Set-Cookie");

                // Close the Response Object
                httpWebResponse.Close();

            } catch (Exception ex) {
                // Failures while sending or receiving are wrapped with the original as the inner
                // exception. This includes error status codes, which GetResponse raises as a
                // WebException.
                throw new Exception("Getting Mea portal session id failed", ex);
            }

            if (strHTML == null) {
                strHTML = "";
            }
            if (strHeader == null) {
                strHeader = "";
            }

            int intIndex = strHTML.IndexOf("SES=");
            if (intIndex == -1) {
                // If the body has no "SES=", the Set-Cookie header text is searched instead. A
                // null body or header was already replaced with "" above, so neither search runs
                // on null.
                strHTML = strHeader;
            }

            intIndex = strHTML.IndexOf("SES=");
            if (intIndex == -1) {
                throw new Exception("Getting Mea portal session id failed (startIndex)");
            }

            // Skips the four characters of "SES=" itself.
            strHTML = strHTML.Substring(intIndex + 4);

            // Example: body text "...SES=abc123&page=1" yields "abc123", and a header "SES=xyz;
            // path=/" yields "xyz". If neither '&' nor ';' follows, an error is raised.
            int intEndOfIndex = strHTML.IndexOf("&");
            if (intEndOfIndex == -1) {
                intEndOfIndex = strHTML.IndexOf(";");
                if (intEndOfIndex == -1) {
                    throw new Exception("Getting Mea portal session id failed (endIndex)");
                }

                // This is the end index of the Session ID.
                return strHTML.Substring(0, intEndOfIndex);
            }

            // This returns the Session ID
            return strHTML.Substring(0, intEndOfIndex);
        }
    }
}
