/*
 * Renders a named view template for one HTTP request and writes its text output. Request values
 * become template parameters. The template file itself decides the content type, the optional
 * Content-Disposition and the file name. A shared FileStore is taken from application state and
 * passed, with the settings and session id, into the context that TemplateFile uses. HttpException
 * only releases the context; other failures produce a 500 HTML error page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.DynamicWebViews;

namespace SELVANO.SELVANOSuite.QuaveFen
{
	/// <summary>
	/// HTTP handler for requesting web view templates.
	/// </summary>
	public class DynamicWebViewsHttpHandler : IHttpHandler
	{

		public bool IsReusable
		{
			get { return false; }
		}

		/// <summary>
		/// Reply to request
		/// </summary>
		/// <param name="httpContext"></param>
		public void ProcessRequest(HttpContext httpContext)
		{
			Dictionary<string, string> applicationSettings = new Dictionary<string, string>();

			foreach (string key in WebConfigurationManager.AppSettings.AllKeys)
			{
				applicationSettings.Add(key, WebConfigurationManager.AppSettings[key]);
			}

			DynamicWebViewsContext dynamicWebViewsContext = null;
			try
			{
				applicationSettings["sessionid"] = httpContext.Request.Params.Get("xsession");
				// Read from application state through HttpContext.Current; if nothing is stored
				// under filestore, null is passed to the context.
				FileStore fileStore = (FileStore)System.Web.HttpContext.Current.Application["filestore"];
				dynamicWebViewsContext = new DynamicWebViewsContext(applicationSettings, fileStore);
				
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				// Params.Keys covers query string, form, cookies and server variables. Keys equal
				// to their own upper-case form are skipped, which drops server variables such as
				// HTTP_HOST, all-caps names such as ID, and names without letters such as 42. A
				// key like region is kept.
				foreach (string key in httpContext.Request.Params.Keys)
				{
					if (!String.IsNullOrEmpty(key) && key != key.ToUpper() && key != "xsession" && key != "tpl")
					{
						parameters.Add(key, httpContext.Request.Params[key]);
					}
				}

				//Name of the template
				string templateParameterName = "tpl";
				// The template parameter name is fixed to tpl, unlike the report handlers.
				// Parameters are gathered before this check, so a missing tpl still fails with a
				// 500 page.
				string template = httpContext.Request.Params[templateParameterName];
				if (String.IsNullOrEmpty(template))
				{
					throw new Exception("Parameter \"" + templateParameterName + "\" is missing.");
				}

				string readyCookie = httpContext.Request.Params["readycookie"];

				httpContext.Response.StatusCode = 200;

				//Template Request
				using (TemplateFile templateFile = new TemplateFile(template, null, parameters, dynamicWebViewsContext))
				{
					httpContext.Response.ContentType = templateFile.getContentType();

					String contentDisposition = templateFile.getContentDispositionType();
					// The header is sent only when the template gives a disposition type. The
					// filename part is appended only when the template also gives a name.
					if (!String.IsNullOrEmpty(contentDisposition))
					{
						httpContext.Response.AddHeader("Content-Disposition", contentDisposition 
							+ (String.IsNullOrEmpty(templateFile.getFileName()) ? "" : "; filename*=UTF-8''" + Uri.EscapeDataString(templateFile.getFileName())));
					}

					if (!String.IsNullOrEmpty(readyCookie))
					{
						HttpCookie wseReadyCookie = new HttpCookie("WSERequestReady", readyCookie);
						httpContext.Response.Cookies.Add(wseReadyCookie);
					}

					// The contents are written as text with Write, not as raw bytes.
					httpContext.Response.Write(templateFile.getContents());

				}

				httpContext.Response.Flush();

				dynamicWebViewsContext.Dispose();
			}
			catch (HttpException)
			{
				if (dynamicWebViewsContext != null)
				{
					dynamicWebViewsContext.Dispose();
				}
			}
			catch (Exception ex)
			{
				try
				{
					if (dynamicWebViewsContext != null)
					{
						dynamicWebViewsContext.Dispose();
					}
				}
				catch (Exception) { }

				httpContext.Response.StatusCode = 500;
				httpContext.Response.ContentType = "text/html";
				httpContext.Response.Write(QPRWSECommonFunctions.generateErrorMessageAsHtml(ex));
				httpContext.Response.Flush();
			}
		}
	}
}
