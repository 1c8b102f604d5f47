/*
 * Builds an Excel report from a template and returns it as bytes. Run merges the web.config app
 * settings and the request's name/value pairs into one settings dictionary and creates a
 * DynamicExcelReportsContext from it. It then resolves the template from a configurable request
 * parameter and passes every other setting to ExcelWorkbook as an optional parameter. Failures
 * inside the try block become a ReportRunFault whose reason is an HTML page listing the exception
 * chain.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Runtime.Serialization;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.QuaveFen {



//Run service
//*******************************************************************************

	[AspNetCompatibilityRequirements(RequirementsMode=AspNetCompatibilityRequirementsMode.Allowed)]
	public class DynamicExcelReportsService : IDynamicExcelReportsService
	{
		public byte[] Run(string[][] parameters)
		{

			//construct the settings dictionary
			Dictionary<string,string> settings = new Dictionary<string,string>();
			// App settings are added first, so a request name that repeats or equals an app
			// setting key makes Add throw ArgumentException, before the try block and outside the
			// fault conversion.
			foreach (string key in System.Web.Configuration.WebConfigurationManager.AppSettings.AllKeys)
				settings.Add(key,System.Web.Configuration.WebConfigurationManager.AppSettings[key]);
			// Pairs with a null or empty name are skipped; an inner array shorter than two
			// elements throws here.
			for (int i = 0; i < parameters.Length; i++)
				if (!string.IsNullOrEmpty(parameters[i][0]))
					settings.Add(parameters[i][0],parameters[i][1]);
			settings["applicationversion"] = "1.0.0 (1.2.2016)";
			settings["applicationexpressionfunctionsnamespace"] = "SELVANO.SELVANOSuite.DynamicExcelReports.ExpressionEngineFunctions";
			
			settings["sessionid"] = QPRWSECommonFunctions.lookupDictionary(settings,"xsession");
			
			//create a context
			DynamicExcelReports.DynamicExcelReportsContext context = new DynamicExcelReports.DynamicExcelReportsContext(settings,null);
			try
			{
				//request parameters
				string reportParameter = context.getOptionalApplicationSetting("reporttemplateparameter",null);
				// The request parameter that names the template is configurable and defaults to
				// "report"; the template id parameter defaults to "qprtemplateid" the same way.
				if (string.IsNullOrEmpty(reportParameter))
					reportParameter = "report";
				string report = QPRWSECommonFunctions.lookupDictionary(settings,reportParameter);
				string selvanoTemplateIdParameter = context.getOptionalApplicationSetting("qprtemplateidparameter",null);
				if (string.IsNullOrEmpty(selvanoTemplateIdParameter))
					selvanoTemplateIdParameter = "qprtemplateid";
				string selvanoTemplateId = QPRWSECommonFunctions.lookupDictionary(settings,selvanoTemplateIdParameter);
				if (string.IsNullOrEmpty(report) && string.IsNullOrEmpty(selvanoTemplateId))
				  throw new Exception("Parameter \"" + reportParameter + "\" or \"" + selvanoTemplateIdParameter + "\" is not passed to the report. " +
					                   "These parameters determine the report template.");
				
				//read web service address needed if linked to SELVANO
				if (string.IsNullOrEmpty(QPRWSECommonFunctions.lookupDictionary(settings,"wsaddress")))
				  context.getMandatoryNotEmptyApplicationSetting("qprwebserviceaddress");

				//construct an optional parameters dictionary
				Dictionary<string, object> optionalParameters = new Dictionary<string, object>();
				foreach (string key in settings.Keys)
				{
				  // The app settings and the fixed entries added above pass through as well; only
				  // the empty key, the session, the service address and the two template
				  // parameters are left out.
				  if (!string.IsNullOrEmpty(key) && key != "xsession" && key != "wsaddress" && key != reportParameter && key != selvanoTemplateIdParameter)
					optionalParameters.Add(key, settings[key]);
				}

				//produce the report
				byte[] result;
				// A report name takes precedence over a template id: report="Sales" with
				// qprtemplateid="7" opens "Sales".
				using (DynamicExcelReports.ExcelWorkbook wb = new DynamicExcelReports.ExcelWorkbook(string.IsNullOrEmpty(report) ? selvanoTemplateId : report,null,optionalParameters,context))
				{
				  result = wb.getContentAsByteArray();
				}
				// On success the context is disposed here; if the workbook throws, the catch
				// disposes it instead.
				context.Dispose();
				return result;
			
			}
			catch (Exception e)
			{
				//errors are returned to the caller
				context.Dispose();
				string message = "";
				// Walks from the outer to the inner exception and prepends each message, so the
				// innermost cause comes first: "A" wrapping "B" gives "B<br />A<br />".
				for (Exception anException = e; anException != null; anException = anException.InnerException)
				{
					if (anException is ContextException) {
					  string msg = System.Net.WebUtility.HtmlEncode(anException.Message).Replace("\r\n","<br />");
                      // A ContextException adds a bold line with its context type and name after
                      // its own message; the leading line break is dropped when that message is
                      // empty.
                      message = msg + (string.IsNullOrEmpty(msg) ? "" : "<br />") +
                                "<b>" + ((ContextException)(anException)).contextType + ":</b> " + ((ContextException)(anException)).contextName + "<br />" +
                                message;
                    } else {
                      message = System.Net.WebUtility.HtmlEncode(anException.Message).Replace("\r\n","<br />") + "<br />" + message;
                    }
				}
				throw new System.ServiceModel.FaultException<ReportRunFault>(new ReportRunFault(),new System.ServiceModel.FaultReason("<html><head><title>Error occurred</title></head><h1>Error occurred</h1>" + message));
			}
		}

	}

	/// <summary>
	/// Carries no data; the error text travels only in the FaultReason.
	/// </summary>
	[DataContract(Namespace="http://SELVANO.SELVANOSuite.DynamicExcelReports")]
	public class ReportRunFault
	{
	}
}
