/*
 * Queries one object by its id through the given relation and returns the values of its attributes
 * as a DataArray, in the order the service returns them. No result gives an empty array, and more
 * than one returned object throws.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Collections.Generic;
using System;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class getattributes : ExpressionFunctionBase
	{
		public getattributes(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 2, 3)
		{
		}

		public override object evaluate()
		{
			string OID = getMandatoryParameter<string>(0, false, false);
			string relation = getMandatoryParameter<string>(1, false, false);
			string attributesCSV = getOptionalParameter<string>(2, "", false, false);

			// The id is wrapped in brackets as the object list, and the attribute list defaults to
			// an empty string when the third parameter is absent.
			var queryResultSet = context.getWebServicesClient().queryObjects("[" + OID + "]", "", "", relation, attributesCSV);
			var returnList = new List<object>();
			if (queryResultSet != null && queryResultSet.ChildElements != null && queryResultSet.ChildElements.Length != 0)
			{
				if (queryResultSet.ChildElements.Length > 1)
				{
					throw new Exception("Multiple objects were returned in \"getattributes\"");
				}

				for (int i = 0; queryResultSet.ChildElements[0].ChildElements != null && i < queryResultSet.ChildElements[0].ChildElements.Length; i++)
				{
					returnList.Add(((ValueElement)((ResultObject)queryResultSet.ChildElements[0]).ChildElements[i]).Value);
				}
			}

			return new DataArray(returnList.ToArray());
		}
	}
}
