/*
 * Runs an impact analysis report for an AJAX caller. Run copies the app settings, adds the
 * caller's session id and creates a QuaveFenContext with only the web services context service. It
 * validates the configuration and returns the report's result table. Errors become a RunFault with
 * the HTML-formatted exception chain, and the finally block disposes the context whenever one was
 * created.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Activation;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ImpactAnalysis;



namespace SELVANO.SELVANOSuite.QuaveFen {

//implements an AJAX service to run the Impact Analysis reports
	[AspNetCompatibilityRequirements(RequirementsMode=AspNetCompatibilityRequirementsMode.Allowed)]
	public class ImpactAnalysisEngineService : IImpactAnalysisEngineService
	{
		public ResultDataTable Run(string sessionId, ImpactAnalysisConfiguration configuration)
		{

			//read the setting of web.config
			Dictionary<string,string> settings = new Dictionary<string,string>();
			//settings from the web.config file
			foreach (string key in System.Web.Configuration.WebConfigurationManager.AppSettings.AllKeys)
				settings[key] = System.Web.Configuration.WebConfigurationManager.AppSettings[key];
			// Indexer assignment replaces any app setting with the same key instead of throwing,
			// so the caller's session id overrides one set in web.config.
			settings["sessionid"] = sessionId;
			settings["applicationversion"] = "1.4.0";

			//produce the analysis
			IContextManager context = null;
			List<ContextService> contextServices = new List<ContextService>();
			contextServices.Add(ContextService.WebServices);
			try
			{
			  // Created inside the try, so a failure while constructing the context is also
			  // reported as a RunFault.
			  context = new QuaveFenContext(settings,contextServices.ToArray());
			  ImpactAnalysisReport report = new ImpactAnalysisReport(configuration,context);
			  string validationResult = report.validateReportConfiguration();
			  // An empty string means the configuration is valid; any other text becomes the fault
			  // message.
			  if (validationResult != "")
			    throw new Exception(validationResult);
			  return  report.runReport();
			}
			catch (Exception e)
			{
				//errors are returned to the caller
				string message = "";
				// Walks from the outer to the inner exception and prepends each HTML-encoded
				// message, so the innermost cause is listed first.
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
				throw new System.ServiceModel.FaultException<RunFault>(new RunFault {errorMessage = message},new System.ServiceModel.FaultReason(message));
			}
			finally
			{
			  if (context != null)
			    context.Dispose();
			}
		}

	}
}
