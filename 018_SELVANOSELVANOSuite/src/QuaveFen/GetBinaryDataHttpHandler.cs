/*
 * Returns the binary content stored in one attribute of one object as a download. A context with
 * web-service and expression-engine services is built from the app settings and session id. The
 * objectid, attribute and optional options parameters are passed to the web-services client. The
 * returned record supplies the MIME type, file name and bytes. Missing parameters or other
 * failures give a 500 HTML error page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.QuaveFen
{
	/// <summary>
	/// HTTP handler that returns the binary data stored in an object's attribute.
	/// </summary>
	public class GetBinaryDataHttpHandler : IHttpHandler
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

			QuaveFenContext context = null;
			try
			{
				applicationSettings["sessionid"] = httpContext.Request.Params.Get("xsession");

				List<global::ContextService> contextServices = new List<global::ContextService>();
				contextServices.Add(global::ContextService.WebServices);
				contextServices.Add(global::ContextService.ExpressionEngine);

				context = new QuaveFenContext(applicationSettings, contextServices.ToArray());

				//Parameters

				//ID of the object that contains data
				string objectIdParameterName = "objectid";
				string objectId = httpContext.Request.Params[objectIdParameterName];
				if (String.IsNullOrEmpty(objectId))
				{
					throw new Exception("Parameter \"" + objectIdParameterName + "\" is missing.");
				}

				//Attribute code of the object that contains data
				string attributeCodeParameterName = "attribute";
				string attributeCode = httpContext.Request.Params[attributeCodeParameterName];
				if (String.IsNullOrEmpty(attributeCode))
				{
					throw new Exception("Parameter \"" + attributeCodeParameterName + "\" is missing.");
				}

				string options = httpContext.Request.Params["options"];
				if (options == null)
				{
					// A missing options parameter is sent to the service as an empty string.
					options = "";
				}

				SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices.BinaryData bd = context.getWebServicesClient().getBinaryData(objectId, attributeCode, options);

				////Template Request
				if (bd != null)
				{
					// The header, type and body are written only when the service returned a
					// record. A null result flushes an empty response with the default status and
					// content type.
					httpContext.Response.StatusCode = 200;
					httpContext.Response.ContentType = bd.MimeType;
					// The stored file name is percent-encoded for the UTF-8 filename* form, so My
					// File.pdf is sent as My%20File.pdf.
					httpContext.Response.AddHeader("Content-Disposition", "attachment; filename*=UTF-8''" + Uri.EscapeDataString(bd.FileName));
					
					httpContext.Response.BinaryWrite(bd.Content);
				}

				httpContext.Response.Flush();

				context.Dispose();

			}
			catch (HttpException)
			{
				if (context != null)
				{
					context.Dispose();
				}
			}
			catch (Exception ex)
			{
				try
				{
					if (context != null)
					{
						context.Dispose();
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
