/*
 * Runs an object query through the web services client and turns the returned result set into a
 * DataSet with typed cells. Each result object becomes one row whose cells follow the parsed
 * column list. A value reported as "double" or "datetime" is converted, any other value stays a
 * string, and columns the object lacks stay null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	/* The "from" function extension that allows dataset parsing with datatypes */
	public class fromwithtypes : ExpressionFunctionBase
	{
		public fromwithtypes(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 4, 5) { }

		public override object evaluate()
		{
			string type = getMandatoryParameter<string>(0, false, false);    // Type of the queried objects
			string name = getMandatoryParameter<string>(1, true, true);
            if (name == null) name = ""; // Name of the queried objects
			string additionalCondition = getMandatoryParameter<string>(2, true, true);
			if (additionalCondition == null) additionalCondition = "";
			string relation = getMandatoryParameter<string>(3, false, false); // relation to the queried objects
			string attributes = getOptionalParameter<string>(4, "", false, false); // The attributes that is queried and returned

			var dataSet = context.getWebServicesClient().queryObjects(type, name, additionalCondition, relation, attributes);

			// Columns are parsed from the relation string, and their order fixes the cell order of
			// every row added below.
			var attributeArray = context.getWebServicesClient().parseQueriedAttributes(relation);

			// We don't allow empty datasets as we use attribute names onwards
			if (attributeArray == null || attributeArray.Length == 0)
			{
				throw new Exception("Dataset contains no columns; some attributes need to be defined.");
			}

			var returnDataSet = new DataSet(attributeArray);
			if (dataSet != null && dataSet.ChildElements != null)
			{
				for (int i = 0; i < dataSet.ChildElements.Length; i++)
				{
					object[] row = new object[attributeArray.Length];
					Dictionary<string, string> values = new Dictionary<string, string>();
					Dictionary<string, string> typesDict = new Dictionary<string, string>();
					// Seeding "id" lets a column named id pick up the object's Id. A value element
					// also named id would overwrite it, as would any repeated attribute name, with
					// the last one winning.
					values["id"] = ((ResultObject)dataSet.ChildElements[i]).Id;
					typesDict["id"] = "string";

					if (dataSet.ChildElements[i].ChildElements != null)
					{
						for (int j = 0; j < dataSet.ChildElements[i].ChildElements.Length; j++)
						{
							string attributeName = ((ValueElement)((ResultObject)dataSet.ChildElements[i]).ChildElements[j]).Name;
							values[attributeName] = ((ValueElement)((ResultObject)dataSet.ChildElements[i]).ChildElements[j]).Value;
							typesDict[attributeName] = ((ValueElement)((ResultObject)dataSet.ChildElements[i]).ChildElements[j]).ValueType;
						}
					}

					for (int j = 0; j < attributeArray.Length; j++)
					{
						if (values.ContainsKey(attributeArray[j]))
						{
							string value = values[attributeArray[j]];
							if (typesDict[attributeArray[j]] == null)
							{
								row[j] = value;
								continue;
							}
							// ToLower makes the type match case-insensitive, and unrecognised
							// types fall to the default branch and stay strings.
							switch (typesDict[attributeArray[j]].ToLower())
							{
								case "string":
									row[j] = value;
									break;
								case "double":
									try
									{
										// Invariant culture reads "." as the decimal point and ","
										// as a thousands separator, so "1,234.5" becomes 1234.5 on
										// any server locale, and a null value becomes 0.
										row[j] = Convert.ToDouble(value, CultureInfo.InvariantCulture);
									}
									catch (Exception err)
									{
										throw new Exception("Converting value \"" + value + "\" to double failed", err);
									}
									break;
								case "datetime":
									try
									{
										// XmlConvert parses XML Schema dateTime text, and Local
										// mode converts a UTC value such as "2020-05-01T10:00:00Z"
										// to server local time.
										row[j] = XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Local);
									}
									catch (Exception err)
									{
										throw new Exception("Converting value \"" + value + "\" to datetime failed", err);
									}
									break;
								default:
									row[j] = value;
									break;
							}
						}
						else
						{
							row[j] = null;
						}
					}
					returnDataSet.addRow(row);
				}
			}

			return returnDataSet;
		}
	}
}
