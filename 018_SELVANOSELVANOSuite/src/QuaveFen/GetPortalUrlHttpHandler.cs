/*
 * Returns a portal URL for one object as plain text. Each request copies all app settings into a
 * new dictionary, adds the session from xsession, and opens a QuaveFenContext limited to web
 * services. objectid is required, while viewname and options default to empty strings; all three
 * go to getPortalUrl. Any exception other than HttpException becomes a 500 HTML error page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.QuaveFen
{
    public class GetPortalUrlHttpHandler : IHttpHandler
    {
        /// <summary>
        /// False tells ASP.NET not to reuse this instance for later requests.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext httpContext)
        {
            object httpContextLock = new object();
            var appSettingsDict = new Dictionary<string, string>();
            foreach (var a in WebConfigurationManager.AppSettings.AllKeys)
            {
                appSettingsDict.Add(a, WebConfigurationManager.AppSettings[a]);
            }
            QuaveFenContext context = null;
            try
            {
                lock (httpContextLock)
                {
                    // Set through the indexer, so it overwrites any app setting named sessionid;
                    // it is null when xsession is absent.
                    appSettingsDict["sessionid"] = httpContext.Request.Params.Get("xsession");
                }

                var services = new List<ContextService>()
                {
                    ContextService.WebServices
                };

                context = new QuaveFenContext(appSettingsDict, services.ToArray());

                string objectId = httpContext.Request.Params["objectid"];
                if(string.IsNullOrEmpty(objectId))
                {
                    // Thrown before the web service is called, so a missing objectid ends in the
                    // 500 error page below.
                    throw new Exception("Parameter \"objectid\" is missing.");
                }

                string viewname = httpContext.Request.Params["viewname"] ?? "";

                string options = httpContext.Request.Params["options"] ?? "";

                // A null result becomes an empty string, so the client still gets status 200 with
                // an empty text body.
                var resultString = context.getWebServicesClient().getPortalUrl(objectId, viewname, options) ?? "";
                httpContext.Response.StatusCode = 200;
                httpContext.Response.ContentType = "text/plain";
                httpContext.Response.Write(resultString);

                httpContext.Response.Flush();
                context.Dispose();
            }
            catch (System.Web.HttpException)
            {
                // An HttpException only disposes the context; no status or error body is written
                // for it.
                context?.Dispose();
            }
            catch (Exception e)
            {
                // Dispose errors are swallowed so that the 500 response below is still written.
                try
                {
                    context?.Dispose();
                }
                catch (Exception)
                {
                }
                httpContext.Response.StatusCode = 500;
                httpContext.Response.ContentType = "text/html";
                httpContext.Response.Write(QPRWSECommonFunctions.generateErrorMessageAsHtml(e));
                httpContext.Response.Flush();
            }
        }
    }
}
