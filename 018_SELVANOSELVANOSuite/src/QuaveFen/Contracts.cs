/*
 * Declares the four WCF service contracts, each with a single Run operation that answers in JSON
 * over the web binding. The two report services return a generated file as bytes and declare
 * ReportRunFault. The web views and impact analysis services declare RunFault. Inside their try
 * blocks, the implementing classes turn failures into these declared fault types.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System;
using System.Net.Security;


namespace SELVANO.SELVANOSuite.QuaveFen
{
//service contracts
//*******************************************************************************
//cross-platform WCF services definition

//DynamicExcelReports service
//****************************

	[ServiceContract]
	public interface IDynamicExcelReportsService {

		/// <summary>
		/// Each inner array is one name/value pair; the implementation reads the name at index 0
		/// and the value at index 1.
		/// </summary>
		[OperationContract]
		[WebInvoke(ResponseFormat = WebMessageFormat.Json)]
		[FaultContract(typeof(ReportRunFault),Action="http://www.selvano.com/Fault",ProtectionLevel=ProtectionLevel.None)]
		byte[] Run(string[][] parameters);

	}

//DynamicWebViews service
//****************************

	[ServiceContract]
	public interface IDynamicWebViewsService {

		/// <summary>
		/// Names and values are matched by position, so both arrays must have the same length.
		/// </summary>
		[OperationContract]
		[WebInvoke(ResponseFormat = WebMessageFormat.Json)]
		[FaultContract(typeof(RunFault),Action="http://www.selvano.com/Fault",ProtectionLevel=ProtectionLevel.None)]
		string Run(string[] parameterNames, string[] parameterValues);

	}

//DynamicWordReports service
//****************************

	[ServiceContract]
	public interface IDynamicWordReportsService {

		[OperationContract]
		[WebInvoke(ResponseFormat = WebMessageFormat.Json)]
		[FaultContract(typeof(ReportRunFault),Action="http://www.selvano.com/Fault",ProtectionLevel=ProtectionLevel.None)]
		byte[] Run(string[][] parameters);

	}

//Impact analysis service
//**************************

	[ServiceContract]
	public interface IImpactAnalysisEngineService {

		[OperationContract]
		[WebInvoke(ResponseFormat = WebMessageFormat.Json)]
		[FaultContract(typeof(RunFault),Action="http://www.selvano.com/Fault",ProtectionLevel=ProtectionLevel.None)]
		ResultDataTable Run(string sessionId, ImpactAnalysisConfiguration configuration);
	}

}
