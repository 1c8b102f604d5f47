/*
 * Declares a WCF contract with one operation, Run. Run takes a session id, an array of expressions
 * and an array of variable names, and returns its calculation result as JSON through web invoke.
 * Failures come back as RunFault faults sent without message protection.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Configuration;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.QuaveFen
{
    [ServiceContract]
    public interface IExpressionEngineService
    {
        [OperationContract]
        [WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        [FaultContract(typeof(RunFault), Action = "http://www.vendor.example/Fault", ProtectionLevel = System.Net.Security.ProtectionLevel.None)]
        ExpressionCalculationResult Run(string sessionId, string[] expressionSet, string[] variableNameSet);
    }
}
