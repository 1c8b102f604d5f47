/*
 * Builds a Word report for one HTTP request and returns it either as a Word document or, on
 * request, converted to PDF with Aspose.Words. The template is chosen by a report name or a
 * template id, whose query names come from settings. The other query-string values go to
 * WordReport as parameters. The report is rendered to bytes first, then either sent as-is or
 * loaded into an Aspose Document and saved as PDF. Failures other than HttpException produce a 500
 * HTML error page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.DynamicWordReports;
using Aspose.Words;

namespace SELVANO.SELVANOSuite.QuaveFen
{
	/// <summary>
	/// HTTP handler that generates a Word or PDF report from a report template.
	/// </summary>
	public class DynamicWordReportsHttpHandler : IHttpHandler
	{
		//Require an Aspose license before using Aspose products
		public DynamicWordReportsHttpHandler()
		{
			// IsReusable is false, so a new instance, and with it this license load, is created
			// for each request. SetLicense reads the license file by the given name.
			Aspose.Words.License license = new Aspose.Words.License();
			license.SetLicense("Aspose.Words.NET.lic");
		}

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

			applicationSettings["sessionid"] = httpContext.Request.Params["xsession"];


			DynamicWordReportsContext dynamicWordReportsContext = null;
			try
			{
				dynamicWordReportsContext = new DynamicWordReportsContext(applicationSettings);

				//Template file
				string reportParameterName = dynamicWordReportsContext.getOptionalApplicationSetting("reporttemplateparameter", "report");
				string report = httpContext.Request.Params.Get(reportParameterName);
				// The format and template-id parameter names are looked up the same way as the
				// template name, with reportformat and qprtemplateid as default arguments.
				string wordFormatParameterName = dynamicWordReportsContext.getOptionalApplicationSetting("reportformatparameter", "reportformat");
				string wordFormat = httpContext.Request.Params.Get(wordFormatParameterName);
				string selvanoTemplateIdParameterName = dynamicWordReportsContext.getOptionalApplicationSetting("qprtemplateidparameter", "qprtemplateid");
				string selvanoTemplateId = httpContext.Request.Params.Get(selvanoTemplateIdParameterName);

				string readyCookie = httpContext.Request.Params.Get("readycookie");

				// Either parameter is enough; for example, ?qprtemplateid=7 with no report passes
				// the check.
				if (String.IsNullOrEmpty(report) && String.IsNullOrEmpty(selvanoTemplateId))
				{
					throw new Exception("Parameter \"" + reportParameterName + "\" or \"" + selvanoTemplateIdParameterName + "\" is not passed to the report. These parameters determine the report template.");
				}
				
				//Parameters to report as dictionary
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				foreach (string qsParamName in httpContext.Request.QueryString.AllKeys)
				{
					// The format parameter is not filtered out, so reportformat=pdf also reaches
					// the report as a parameter, as does readycookie.
					if (!String.IsNullOrEmpty(qsParamName) && qsParamName != "xsession" 
						&& qsParamName != reportParameterName 
						&& qsParamName != selvanoTemplateIdParameterName
					)
					{
						parameters.Add(qsParamName, httpContext.Request.Params[qsParamName]);
					}
				}

				
				//Template Request
				httpContext.Response.StatusCode = 200;

				// Both report and selvanoTemplateId are passed through; one of them may be null.
				using (WordReport wordReport = new WordReport(report, selvanoTemplateId, null, parameters, dynamicWordReportsContext))
				{
					byte[] contents = wordReport.getContentAsByteArray();

					if (!String.IsNullOrEmpty(readyCookie))
					{
						HttpCookie wseReadyCookie = new HttpCookie("WSERequestReady", readyCookie);
						httpContext.Response.Cookies.Add(wseReadyCookie);
					}
					// The comparison ignores case, so pdf, PDF and Pdf all select conversion. Any
					// other value or no value returns the Word file.
					if (!String.IsNullOrEmpty(wordFormat) && wordFormat.ToLower() == "pdf")
					{
						//Convert word to PDF and serve it as an response instead of word document
						System.IO.MemoryStream wordStream = new System.IO.MemoryStream();
						wordStream.Write(contents, 0, contents.Length);
						// Write leaves the stream at its end. Rewinding lets the Document
						// constructor read the document from the first byte.
						wordStream.Position = 0;
						Document doc = new Document(wordStream);
						System.IO.MemoryStream pdfStream = new System.IO.MemoryStream();
						doc.Save(pdfStream, SaveFormat.Pdf);
						byte[] pdfBytes = pdfStream.ToArray();

						// The PDF keeps the report name but always ends in .pdf, for example
						// Report.pdf.
						httpContext.Response.AddHeader("Content-Disposition", wordReport.contentDispositionType + "; filename*=UTF-8''" + Uri.EscapeDataString(wordReport.reportName + ".pdf"));

						httpContext.Response.ContentType = "application/pdf";
						httpContext.Response.BinaryWrite(pdfBytes);
					}
					else
					{
						httpContext.Response.AddHeader("Content-Disposition", wordReport.contentDispositionType + "; filename*=UTF-8''" + Uri.EscapeDataString(wordReport.reportName + "." + wordReport.wordFileExtension));

						httpContext.Response.ContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
						httpContext.Response.BinaryWrite(contents);
					}

				}

				httpContext.Response.Flush();

				dynamicWordReportsContext.Dispose();

			}
			catch (HttpException)
			{
				if (dynamicWordReportsContext != null)
				{
					dynamicWordReportsContext.Dispose();
				}
			}
			catch (Exception ex)
			{
				try
				{
					if (dynamicWordReportsContext != null)
					{
						dynamicWordReportsContext.Dispose();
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
