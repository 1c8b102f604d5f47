/*
 * Evaluates a multi-line script in the expression engine and sends the final value as a file
 * download. Each non-empty line is evaluated in order; a line of the form name = expr stores its
 * result so later lines can use it. The last line's result must be a DataFile, and null is treated
 * as an empty file. The mediatype and filename parameters set the response content type and name.
 * Failures other than HttpException become a 500 HTML error page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Configuration;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.QuaveFen
{
	/// <summary>
	/// HTTP handler that evaluates expressions and returns the resulting data file as a download.
	/// </summary>
	public class ExpressionAsBinaryDataHttpHandler : IHttpHandler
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

			applicationSettings["sessionid"] = httpContext.Request.Params.Get("xsession");

			string expression = httpContext.Request.Params.Get("expression");
			string mimeType = httpContext.Request.Params.Get("mediatype");
			// With no mediatype parameter, the content type sent is an empty string.
			if (mimeType == null)
			{
				mimeType = "";
			}
			
			string filename = httpContext.Request.Params.Get("filename");
			if (String.IsNullOrEmpty(filename))
			{
				// An empty or missing filename falls back to DataFile.
				filename = "DataFile";
			}

			IContextManager context = null;
			try
			{
				if (String.IsNullOrEmpty(expression))
				{
					throw new Exception("Expression is empty");
				}

				List<global::ContextService> contextServices = new List<global::ContextService>();
				contextServices.Add(global::ContextService.WebServices);
				contextServices.Add(global::ContextService.ExpressionEngine);

				context = new QuaveFenContext(applicationSettings, contextServices.ToArray());

				Dictionary<string, object> variableValues = new Dictionary<string, object>();
				// Splitting on \r and \n separately also covers \r\n; the empty entries between
				// them are removed. For example, a\r\nb gives two rows.
				string[] rows = expression.Split(new string[] { "\r", "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
				object result = null;
				int i = 0;
				string variableName = null;
				try
				{
					
					for (i = 0; i < rows.Length; i++)
					{
                        variableName = null;
                        int eqIndex = rows[i].IndexOf("=");
                        string expr = null;
                        // The row splits at its first = only when = is not the first character. So
                        // x = 1 + 2 assigns 3 to x, while a row starting with = is evaluated
                        // whole.
                        if (eqIndex > 0)
                        {
                            variableName = rows[i].Substring(0, eqIndex).Trim();
                            expr = rows[i].Substring(eqIndex + 1).Trim();
                        }
                        else
                        {
                            expr = rows[i].Trim();
                        }

						// Earlier assignments are visible through variableValues. Reusing a name
						// replaces its value.
						result = context.getExpressionEngine().evaluateExpression<object>(expr, variableValues);

						if (!String.IsNullOrEmpty(variableName))
                        {
                            variableValues[variableName] = result;
                        }
					}
					
				}
				catch(Exception ex)
				{
                    // i counts non-empty rows from 1, so a failure in the third row reads Error
                    // occurred in the 3. expression. The message also names the variable when the
                    // row had one.
                    throw new Exception("Error occurred in the " + (i + 1) + ". expression" + (String.IsNullOrEmpty(variableName) ? "" : " name \"" + variableName + "\")"), ex);
				}

				if (result == null)
				{
					// A null final result is sent as a zero-length file instead of an error.
					result = new DataFile(new byte[0]);
				}

				if (!(result is DataFile)) 
				{
					throw new Exception("Expression result is not a datafile (result datatype is \"" + result.GetType().Name.ToLower() + "\")");
				}

				DataFile theFile = (DataFile)result;

				////Template Request
				httpContext.Response.StatusCode = 200;
				httpContext.Response.ContentType = mimeType;
				httpContext.Response.AddHeader("Content-Disposition", "attachment; filename*=UTF-8''" + Uri.EscapeDataString(filename));

				httpContext.Response.BinaryWrite(theFile.getData());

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
