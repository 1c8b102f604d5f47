/*
 * Exposes the expression engine as a WCF service. Run takes parallel arrays of expressions and
 * variable names and evaluates them in order, storing each result under its name so later
 * expressions can use it. The last value is packed into an ExpressionCalculationResult, including
 * a JavaScript form produced by the engine. An error inside an expression is reported in the
 * result. Failures outside the evaluation loop become a FaultException carrying RunFault.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.ServiceModel.Activation;
using System.Web.Configuration;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.QuaveFen
{
	[ServiceContract]
	public interface IExpressionEngineService
	{
		[OperationContract]
		[FaultContract(typeof(RunFault))]
		ExpressionCalculationResult Run(string sessionId, string[] expressionSet, string[] variableNameSet);
	}

	/// <summary>
	/// The fault detail sent to clients carries the text of the whole exception chain.
	/// </summary>
	[DataContract]
	public class RunFault
	{
		[DataMember]
		public string errorMessage { get; set; }
	}

	

	/// <summary>
	/// The service needs ASP.NET compatibility mode enabled in its host configuration; otherwise
	/// activation fails.
	/// </summary>
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
	public class ExpressionEngineService : IExpressionEngineService
	{
		public ExpressionCalculationResult Run(string sessionId, string[] expressionSet, string[] variableNameSet)
		{
			Dictionary<string, string> applicationSettings = new Dictionary<string, string>();
			foreach (string key in WebConfigurationManager.AppSettings.AllKeys)
			{
				applicationSettings.Add(key, WebConfigurationManager.AppSettings[key]);
			}

			applicationSettings["sessionid"] = sessionId;
			
			IContextManager context = null;

			try
			{
				
				if (expressionSet == null)
				{
					throw new Exception("Expressions were null.");
				}
				if (variableNameSet == null)
				{
					throw new Exception("Variable names were null.");
				}
				// Position i of expressionSet pairs with position i of variableNameSet, so the
				// lengths must match.
				if (expressionSet.Length != variableNameSet.Length)
				{
					throw new Exception("Number of items in expression set variable name set was different (" + expressionSet.Length+" vs. " + variableNameSet.Length+")");
				}
				if (expressionSet.Length == 0)
				{
					// Empty input returns null without creating a context.
					return null;
				}
				
				List<global::ContextService> contextServices = new List<ContextService>();
				contextServices.Add(global::ContextService.WebServices);
				contextServices.Add(global::ContextService.ExpressionEngine);

				context = new QuaveFenContext(applicationSettings, contextServices.ToArray());
				Dictionary<string, object> variableValues = new Dictionary<string, object>();

				object result = null;
				bool errorOccurred = false;
				string errorMessage = null;
				int i = 0;
				try
				{
					for (i = 0; i < expressionSet.Length; i++)
					{
						result = context.getExpressionEngine().evaluateExpression<object>(expressionSet[i], variableValues);
						// A duplicate name replaces the earlier value. A null name makes the
						// dictionary indexer throw, and that is reported as a failure of this
						// expression.
						variableValues[variableNameSet[i]] = result;
					}
				}
				catch (Exception ex)
				{
					// After a failure, result still holds the last successful value, or null if
					// the first expression failed. The type computed below describes that value.
					errorOccurred = true;
					errorMessage = "Error occurred in the " + (i + 1) + ". expression";
					for (Exception ex1 = ex; ex1 != null; ex1 = ex1.InnerException)
					{
						// Messages are prepended while walking inward. The innermost message comes
						// first and the row line, such as Error occurred in the 2. expression,
						// comes last.
						errorMessage = ex1.Message + "\r\n" + errorMessage;
					}
				}

				ExpressionCalculationResult calculationResult = new ExpressionCalculationResult();
				calculationResult.errorOccurred = false;

				//Calculate javascript value
				try
				{
					// A fresh dictionary holding only value is used, so ToJavascript sees just the
					// final result. Any failure leaves javascriptValue unset.
					variableValues = new Dictionary<string, object>();
					variableValues.Add("value", result);
					calculationResult.javascriptValue = context.getExpressionEngine().evaluateExpression<object>("ToJavascript([value])", variableValues);
				}
				catch (Exception)
				{
				}


				if (errorOccurred)
				{
					calculationResult.errorOccurred = true;
					calculationResult.errorMessage = errorMessage;
				}
				else if (result == null)
				{
					calculationResult.value = "(null)";
				}
				else if (result is DataArray)
				{
					calculationResult.arrayValue = ((DataArray)result).convertArrayToResultTable();
				}
				else if (result is DataSet)
				{
					calculationResult.datasetValue = ExpressionCalculationResult.convertDataSetToResultTable((DataSet) result);
				}
				else if (result is DataFile)
				{
					calculationResult.arrayValue = ((DataFile)result).getDataAsObjectArray();
				}
				else if (result is double)
				{
					calculationResult.type = "double";
					// Both positive and negative infinity are sent as Infinity, and NaN as NaN.
					if (double.IsInfinity((double)result))
					{
						calculationResult.value = "Infinity";
					}
					else if (double.IsNaN((double)result))
					{
						calculationResult.value = "NaN";
					}
					else
					{
						calculationResult.value = result;
					}
				}
				else
				{
					calculationResult.value = result.ToString();
				}

				if (result == null)
				{
					calculationResult.type = "null";
				}
				else
				{
					// This overwrites the type set above, so a double ends as Double. Int32 and
					// Int64 are reported as Integer.
					calculationResult.type = result.GetType().Name;
					if (calculationResult.type == "Int32" || calculationResult.type == "Int64" || calculationResult.type == "Int")
					{
						calculationResult.type = "Integer";
					}
				}

				
				context.Dispose();
			
				return calculationResult;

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

				RunFault fault = new RunFault();
				fault.errorMessage = QPRWSECommonFunctions.generateErrorMessageAsText(ex);
				// The same text becomes both the fault detail and the fault reason.
				throw new FaultException<RunFault>(fault, new FaultReason(fault.errorMessage));
			}
		}
	}
}
