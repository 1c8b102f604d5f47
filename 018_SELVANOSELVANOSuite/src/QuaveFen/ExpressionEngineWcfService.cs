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

	[DataContract]
	public class RunFault
	{
		[DataMember]
		public string errorMessage { get; set; }
	}

	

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
				if (expressionSet.Length != variableNameSet.Length)
				{
					throw new Exception("Number of items in expression set variable name set was different (" + expressionSet.Length+" vs. " + variableNameSet.Length+")");
				}
				if (expressionSet.Length == 0)
				{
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
						variableValues[variableNameSet[i]] = result;
					}
				}
				catch (Exception ex)
				{
					errorOccurred = true;
					errorMessage = "Error occurred in the " + (i + 1) + ". expression";
					for (Exception ex1 = ex; ex1 != null; ex1 = ex1.InnerException)
					{
						errorMessage = ex1.Message + "\r\n" + errorMessage;
					}
				}

				ExpressionCalculationResult result2 = new ExpressionCalculationResult();
				result2.errorOccurred = false;

				//Calculate javascript value
				try
				{
					variableValues = new Dictionary<string, object>();
					variableValues.Add("value", result);
					result2.javascriptValue = context.getExpressionEngine().evaluateExpression<object>("ToJavascript([value])", variableValues);
				}
				catch (Exception)
				{
				}


				if (errorOccurred)
				{
					result2.errorOccurred = true;
					result2.errorMessage = errorMessage;
				}
				else if (result == null)
				{
					result2.value = "(null)";
				}
				else if (result is DataArray)
				{
					result2.arrayValue = ((DataArray)result).convertArrayToResultTable();
				}
				else if (result is DataSet)
				{
					result2.datasetValue = ExpressionCalculationResult.convertDataSetToResultTable((DataSet) result);
				}
				else if (result is DataFile)
				{
					result2.arrayValue = ((DataFile)result).getDataAsObjectArray();
				}
				else if (result is double)
				{
					result2.type = "double";
					if (double.IsInfinity((double)result))
					{
						result2.value = "Infinity";
					}
					else if (double.IsNaN((double)result))
					{
						result2.value = "NaN";
					}
					else
					{
						result2.value = result;
					}
				}
				else
				{
					result2.value = result.ToString();
				}

				if (result == null)
				{
					result2.type = "null";
				}
				else
				{
					result2.type = result.GetType().Name;
					if (result2.type == "Int32" || result2.type == "Int64" || result2.type == "Int")
					{
						result2.type = "Integer";
					}
				}

				
				context.Dispose();
			
				return result2;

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
				throw new FaultException<RunFault>(fault, new FaultReason(fault.errorMessage));
			}
		}
	}
}
