/*
 * Builds a Word report from a template and returns it as bytes. Request pairs go into their own
 * dictionary rather than into the settings. The template is located by a report name and a
 * template id, both passed to WordReport. The session, service address and template entries are
 * removed before the remaining pairs become report parameters. Errors while producing the report
 * become a ReportRunFault with an HTML page listing the exception chain, innermost cause first.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.QuaveFen {
//Run service
//*******************************************************************************

	[AspNetCompatibilityRequirements(RequirementsMode=AspNetCompatibilityRequirementsMode.Allowed)]
	public class DynamicWordReportsService : IDynamicWordReportsService
	{
		public byte[] Run(string[][] parameters)
		{

			//construct the settings dictionary
			Dictionary<string,string> settings = new Dictionary<string,string>();
			foreach (string key in System.Web.Configuration.WebConfigurationManager.AppSettings.AllKeys)
			  settings.Add(key,System.Web.Configuration.WebConfigurationManager.AppSettings[key]);

			//construct the parameters dictionary
			Dictionary<string,object> dictionary = new Dictionary<string,object>();
			// Add throws on a repeated name. That throw and the template check below both come
			// before the try block, so they are not converted to a ReportRunFault and the context
			// is not disposed.
			for (int i = 0; i < parameters.Length; i++)
				if (!string.IsNullOrEmpty(parameters[i][0]))
					dictionary.Add(parameters[i][0],parameters[i][1]);
			
			//create a context
			DynamicWordReports.DynamicWordReportsContext context = new DynamicWordReports.DynamicWordReportsContext(settings,null);
			//read parameters
			string reportParameter = context.getOptionalApplicationSetting("reporttemplateparameter",null);
			// The template parameter names are configurable and default to "report" and
			// "qprtemplateid".
			if (string.IsNullOrEmpty(reportParameter))
				reportParameter = "report";
			// Every value came from a string input, so the cast holds; an absent entry gives null.
			string report = dictionary.ContainsKey(reportParameter) ? (string)dictionary[reportParameter] : null;
			string selvanoTemplateIdParameter = context.getOptionalApplicationSetting("qprtemplateidparameter",null);
			if (string.IsNullOrEmpty(selvanoTemplateIdParameter))
				selvanoTemplateIdParameter = "qprtemplateid";
			string selvanoTemplateId = dictionary.ContainsKey(selvanoTemplateIdParameter) ? (string)dictionary[selvanoTemplateIdParameter] : null;
			if (string.IsNullOrEmpty(report) && string.IsNullOrEmpty(selvanoTemplateId))
			  throw new Exception("Parameter \"" + reportParameter + "\" or \"" + selvanoTemplateIdParameter + "\" is not passed to the report. " +
				                   "These parameters determine the report template.");
			//remove extra parameters
			dictionary.Remove("");
			// Removing an absent key does nothing, so each removal applies whether or not the
			// caller sent that entry.
			dictionary.Remove("xsession");
			dictionary.Remove("wsaddress");
			dictionary.Remove(reportParameter);
			dictionary.Remove(selvanoTemplateIdParameter);
			
			try
			{
				//produce the report
				byte[] result;
				// Either argument may be null; the check above only ensures that at least one is
				// non-empty.
				using (DynamicWordReports.WordReport wordReport = new DynamicWordReports.WordReport(report,selvanoTemplateId,null,dictionary,context))
				{
				  result = wordReport.getContentAsByteArray();
				}
				// On success the context is disposed here; on failure the catch disposes it.
				context.Dispose();
				return result;
				
			}
			catch (Exception e)
			{
				//errors are returned to the caller
				context.Dispose();
				string message = "";
				for (Exception anException = e; anException != null; anException = anException.InnerException)
				{
					if (anException is ContextException) {
					  string msg = System.Net.WebUtility.HtmlEncode(anException.Message).Replace("\r\n","<br />");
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
}
