/*
 * Evaluates a multi-line expression script and returns the final dataset as JSON. The script comes
 * from the expression parameter or, if that is empty, from the request body. Lines are evaluated
 * in order, with name = expr rows stored for later lines. The last result must be a non-null
 * DataSet. Column names and the set's own row JSON are wrapped into one object. Errors are
 * returned as plain text built from the whole exception chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Configuration;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage;

using System.IO;

namespace SELVANO.SELVANOSuite.QuaveFen
{
	/// <summary>
	/// HTTP handler that evaluates expressions and returns the resulting dataset as JSON.
	/// </summary>
	public class ExpressionAsDatasetHttpHandler : IHttpHandler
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
			if (String.IsNullOrEmpty(expression))
			{
				// Empty or missing expression falls back to reading the raw request body as the
				// script.
				expression = getRequestContents(httpContext.Request);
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
				string[] rows = expression.Split(new string[] { "\r", "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
				object result = null;
				string variableName = null;
				int i = 0;
				try
				{
					for (i = 0; i < rows.Length; i++)
					{
						variableName = null;
						int eqIndex = rows[i].IndexOf("=");
						string expr = null;
						// The split is at the first =, and only when = is not the first character.
						// So total = Sum(x) assigns to total.
						if (eqIndex > 0)
						{
							variableName = rows[i].Substring(0, eqIndex).Trim();
							expr = rows[i].Substring(eqIndex + 1).Trim();
						}
						else
						{
							expr = rows[i].Trim();
						}

						result = context.getExpressionEngine().evaluateExpression<object>(expr, variableValues);
						if (!String.IsNullOrEmpty(variableName))
						{
							variableValues[variableName] = result;
						}
					}
				}
				catch (Exception ex)
				{
					// The row number counts non-empty rows from 1.
					throw new Exception("Error occurred in the " + (i + 1) + ". expression" + (String.IsNullOrEmpty(variableName) ? "" : " name \"" + variableName + "\""), ex);
				}

				if (result == null)
				{
					// Unlike the binary handler, a null final result is an error here.
					throw new Exception("Expression result is null - it should be a dataset");
				}

				if (!(result is DataSet))
				{
					throw new Exception("Expression result is not a dataset (result datatype is \"" + result.GetType().Name.ToLower() + "\")");
				}

				DataSet setToUse = (DataSet) result;

				string[] columnNames = setToUse.getColumns();

				string[] columnsAsJSON = new string[columnNames.Length];

				for (i = 0; i < columnNames.Length; i++)
				{
					// Each column becomes an object with a name field; columns A and B give
					// {"name": "A"}, {"name": "B"}.
					columnsAsJSON[i] = "{\"name\": \"" + columnNames[i] + "\"}";
				}

				////Template Request
				httpContext.Response.StatusCode = 200;
				httpContext.Response.ContentType = "application/json; charset=utf-8";

				// The body has the shape {"Columns": [...], "Rows": ...}, where the Rows value is
				// the dataset's own JSON output.
				httpContext.Response.Write("{\"Columns\": [" + String.Join(", ", columnsAsJSON) + "], \"Rows\":\r\n"
					+ setToUse.dataToJSON() + "\r\n}");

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
				if (context != null)
				{
					context.Dispose();
				}

				httpContext.Response.StatusCode = 500;
				httpContext.Response.ContentType = "text/plain";
				string errorMessage = "";
				// Each exception's text is prepended while walking inward, so the innermost
				// message comes first. An outer row error wrapping Unknown function is written as
				// Unknown function, then Error occurred in the 2. expression. A ContextException
				// also adds a contextType: contextName line.
				for (Exception ex1 = ex; ex1 != null; ex1 = ex1.InnerException)
				{
					if (ex1 is ContextException)
					{
						string message = ex1.Message;
						errorMessage = message + (String.IsNullOrEmpty(message) ? "" : "\r\n") + ((ContextException) ex1).contextType + ": " + ((ContextException) ex1).contextName + "\r\n" + errorMessage;
					}
					else
					{
						errorMessage = ex1.Message + "\r\n" + errorMessage;
					}
				}
				httpContext.Response.Write(errorMessage);
				httpContext.Response.Flush();
			}

		}

		/// <summary>
		/// Reads the whole body with the request's declared encoding. The using blocks dispose the
		/// input stream afterwards.
		/// </summary>
		private static string getRequestContents(HttpRequest request)
		{
			using (var stream = request.InputStream)
			{
				using (var sr = new StreamReader(stream, request.ContentEncoding))
				{
					return sr.ReadToEnd();
				}
			}
		}
	}
}
