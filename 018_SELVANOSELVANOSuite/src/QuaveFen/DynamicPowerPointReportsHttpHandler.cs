/*
 * Builds a PowerPoint presentation for one HTTP request and sends it as a file download. App
 * settings plus the session id form a report context. The context names the template parameter,
 * and the remaining query-string values become report parameters for PowerPointReport. Success and
 * both catch branches dispose the context. Any failure other than HttpException is turned into a
 * 500 HTML error page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Configuration;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.DynamicPowerPointReports;

namespace SELVANO.SELVANOSuite.QuaveFen
{
	/// <summary>
	/// HTTP handler that generates a PowerPoint report from a report template.
	/// </summary>
	public class DynamicPowerPointReportsHttpHandler : IHttpHandler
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

			// This runs before the try block and reads from Params, so xsession may also come from
			// form data. The indexer overwrites any configured sessionid key instead of throwing.
			applicationSettings["sessionid"] = httpContext.Request.Params["xsession"];


			DynamicPowerPointReportsContext dynamicPPTReportsContext = null;
			try
			{
				dynamicPPTReportsContext = new DynamicPowerPointReportsContext(applicationSettings);

				//Template file name
				string reportParameterName = dynamicPPTReportsContext.getOptionalApplicationSetting("reporttemplateparameter", "report");
				string report = httpContext.Request.Params.Get(reportParameterName);
				
				string readyCookie = httpContext.Request.Params.Get("readycookie");
				
				if (String.IsNullOrEmpty(report))
				{
					throw new Exception("Parameter \"" + reportParameterName + "\" is not passed to the report. These parameters determine the report template.");
				}

				//Parameters to report as variable dictionary
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				foreach (string qsParamName in httpContext.Request.QueryString.AllKeys)
				{
					// Unlike the Excel handler, wsaddress is not filtered out here. So
					// ?report=Deck&wsaddress=w&region=North forwards {wsaddress: w, region:
					// North}.
					if (!String.IsNullOrEmpty(qsParamName) && qsParamName != "xsession" && qsParamName != reportParameterName
					)
					{
						parameters.Add(qsParamName, httpContext.Request.Params[qsParamName]);
					}
				}

				//Template Request
				httpContext.Response.StatusCode = 200;
				// Status and content type are set before rendering. If rendering throws, the catch
				// block replaces them with 500 and text/html.
				httpContext.Response.ContentType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";

				using (PowerPointReport powerPointReport = new PowerPointReport(report, null, parameters, dynamicPPTReportsContext))
				{
					byte[] contents = powerPointReport.getContentAsByteArray();

					// reportName and fileExtension are joined with a dot and percent-encoded for
					// the UTF-8 filename* form.
					httpContext.Response.AddHeader("Content-Disposition", powerPointReport.contentDispositionType + "; filename*=UTF-8''" + Uri.EscapeDataString(powerPointReport.reportName + "." + powerPointReport.fileExtension));


					if (!String.IsNullOrEmpty(readyCookie))
					{
						HttpCookie wseReadyCookie = new HttpCookie("WSERequestReady", readyCookie);
						httpContext.Response.Cookies.Add(wseReadyCookie);
					}

					httpContext.Response.BinaryWrite(contents);

				}

				httpContext.Response.Flush();

				dynamicPPTReportsContext.Dispose();

			}
			catch (HttpException)
			{
				if (dynamicPPTReportsContext != null)
				{
					dynamicPPTReportsContext.Dispose();
				}
			}
			catch (Exception ex)
			{
				// Disposal errors are swallowed so the original exception is the one reported
				// below.
				try
				{
					if (dynamicPPTReportsContext != null)
					{
						dynamicPPTReportsContext.Dispose();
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
