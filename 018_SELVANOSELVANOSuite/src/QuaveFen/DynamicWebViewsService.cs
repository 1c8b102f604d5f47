/*
 * Renders a template file to a string. Run reads the app settings and checks that the name and
 * value arrays line up. It routes "xsession" into the session id, "tpl" into the template name and
 * every other named value into the optional parameters. It then builds a DynamicWebViewsContext on
 * the application's shared file store and returns the TemplateFile contents. Failures become a
 * RunFault that carries the HTML-formatted exception chain as both errorMessage and reason.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.DynamicWebViews;

namespace SELVANO.SELVANOSuite.QuaveFen {



//Run service
//*******************************************************************************

	[AspNetCompatibilityRequirements(RequirementsMode=AspNetCompatibilityRequirementsMode.Required)]
	public class DynamicWebViewsService : IDynamicWebViewsService
	{
		/// <summary>
		/// The class requires ASP.NET compatibility mode; HttpContext.Current, read below to fetch
		/// the file store, is null without it.
		/// </summary>
		public string Run(string[] parameterNames, string[] parameterValues)
		{

			//construct the settings dictionary
			Dictionary<string,string> settings = new Dictionary<string,string>();
			foreach (string key in System.Web.Configuration.WebConfigurationManager.AppSettings.AllKeys)
			  settings.Add(key,System.Web.Configuration.WebConfigurationManager.AppSettings[key]);
			
			//create the context
			DynamicWebViewsContext context = null;
			try
			{
			
				// These checks sit inside the try, so they reach the caller as RunFault messages.
				if (parameterNames == null)
					throw new Exception("Parameter names were found null.");
				if (parameterValues == null)
					throw new Exception("Parameter values were found null.");
				if (parameterNames.Length != parameterValues.Length)
					throw new Exception("Parameter names length was found different than parameter values length (" + parameterNames.Length + " vs. " + parameterValues.Length + ")");
				
				// The session id stays empty when no "xsession" pair is sent.
				settings["sessionid"] = "";
				string template = "";
				Dictionary<string, object> optionalParameters = new Dictionary<string, object>();
				
				//sift through the parameter names and values
				for (int i = 0; i < parameterNames.Length; i++)
				{
					// Empty names are ignored, and the indexer lets a later duplicate overwrite an
					// earlier one, so the last value for a name wins.
					if (!string.IsNullOrEmpty(parameterNames[i]) && parameterNames[i] == "xsession")
						settings["sessionid"] = parameterValues[i];
					else if (!string.IsNullOrEmpty(parameterNames[i]) && parameterNames[i] == "tpl")
						template = parameterValues[i];
					else if (!string.IsNullOrEmpty(parameterNames[i]))
						optionalParameters[parameterNames[i]] = parameterValues[i];
				}
				
				//use web server as the file store
				WebServicesExtensions.FileStore filestore = (WebServicesExtensions.FileStore)System.Web.HttpContext.Current.Application["filestore"];

				//create a client application context
				context = new  DynamicWebViewsContext(settings,filestore);
				// Checked after the context is created, so a missing "tpl" reaches the catch with
				// a context to dispose.
				if (string.IsNullOrEmpty(template))
					throw new Exception("Mandatory parameter \"tpl\" is missing (defines the template file).");
				
				//produce the page
				return new TemplateFile(template,null,optionalParameters,context).getContents();
			}
			catch (Exception e)
			{
				//errors are returned to the caller
				if (context != null) context.Dispose();
				string message = "";
				for (Exception anException = e; anException != null; anException = anException.InnerException)
				{
					if (anException is ContextException) {
                      string msg = System.Net.WebUtility.HtmlEncode(anException.Message).Replace("\r\n","<br />");
                      // Each message is passed through limitErrorMessage; for a ContextException
                      // this happens after HTML encoding, for other exceptions before it.
                      message = QPRWSECommonFunctions.limitErrorMessage(msg) + (string.IsNullOrEmpty(msg) ? "" : "<br />") + 
                                "<b>" + ((ContextException)(anException)).contextType + ":</b> " + ((ContextException)(anException)).contextName + "<br />" +
                                message;
                    } else {
                      message = System.Net.WebUtility.HtmlEncode(QPRWSECommonFunctions.limitErrorMessage(anException.Message)).Replace("\r\n","<br />") + "<br />" + message;
                    }
				}
				// No HTML page wrapper here: the same fragment serves as errorMessage and as the
				// fault reason.
				throw new System.ServiceModel.FaultException<RunFault>(new RunFault {errorMessage = message},new System.ServiceModel.FaultReason(message));
			}
			finally
			{
			  if (context != null) context.Dispose();
			}
		}

	}
}
