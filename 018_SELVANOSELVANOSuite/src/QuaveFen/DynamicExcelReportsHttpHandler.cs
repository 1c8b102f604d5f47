/*
 * Builds an Excel workbook for one HTTP request and sends it back as a file download. Every
 * web.config app setting is copied into a per-request dictionary together with the session id, and
 * a report context is built from it. That context names the template parameter and is handed to
 * ExcelWorkbook along with the remaining query-string values. The workbook is rendered to bytes
 * before any header is set, so a rendering failure reaches the 500 error page instead of a
 * half-written file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Configuration;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.DynamicExcelReports;

namespace SELVANO.SELVANOSuite.QuaveFen
{
	/// <summary>
	/// HTTP handler that generates an Excel workbook from a report template.
	/// </summary>
	public class DynamicExcelReportsHttpHandler : IHttpHandler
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

			DynamicExcelReportsContext dynamicExcelReportsContext = null;
			try
			{
				// The indexer is used rather than Add, so a configured sessionid key is
				// overwritten instead of raising a duplicate-key error. A missing xsession stores
				// null.
				applicationSettings["sessionid"] = httpContext.Request.QueryString["xsession"];
				dynamicExcelReportsContext = new DynamicExcelReportsContext(applicationSettings);

				//Template file name
				string reportParameterName = dynamicExcelReportsContext.getOptionalApplicationSetting("reporttemplateparameter", "report");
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
					// Only query-string names are forwarded, minus xsession, wsaddress and the
					// template parameter. For example,
					// ?xsession=abc&report=Sales&region=North&readycookie=r1 gives {region: North,
					// readycookie: r1}. A null key comes from a value sent without a name, such as
					// ?flag.
					if (!String.IsNullOrEmpty(qsParamName) && qsParamName != "xsession" 
						&& qsParamName != "wsaddress"
						&& qsParamName != reportParameterName
					)
					{
						parameters.Add(qsParamName, httpContext.Request.Params[qsParamName]);
					}
				}

				using (ExcelWorkbook workbook = new ExcelWorkbook(report, null, parameters, dynamicExcelReportsContext))
				{
					byte[] workbookContents = workbook.getContentAsByteArray();

					//Template Request
					httpContext.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
					// The filename* form percent-encodes the name, so a reportName of Q1 Sales
					// with extension xlsx is sent as Q1%20Sales.xlsx.
					httpContext.Response.AddHeader("Content-Disposition", workbook.contentDispositionType + "; filename*=UTF-8''" + Uri.EscapeDataString(workbook.reportName + "." + workbook.excelFileExtension));

					if (!String.IsNullOrEmpty(readyCookie))
					{
						HttpCookie wseReadyCookie = new HttpCookie("WSERequestReady", readyCookie);
						httpContext.Response.Cookies.Add(wseReadyCookie);
					}

					httpContext.Response.BinaryWrite(workbookContents);
				}
				httpContext.Response.Flush();
				dynamicExcelReportsContext.Dispose();
			}
			catch (HttpException)
			{
				// An HttpException only releases the context; no status or error body is written
				// for it.
				if (dynamicExcelReportsContext != null)
				{
					dynamicExcelReportsContext.Dispose();
				}
			}
			catch (Exception ex)
			{
				try
				{
					if (dynamicExcelReportsContext != null)
					{
						dynamicExcelReportsContext.Dispose();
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
