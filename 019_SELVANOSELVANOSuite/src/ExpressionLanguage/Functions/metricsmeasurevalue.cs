/*
 * Fetches one measure's value from a scorecard through the web services client and converts it to
 * a typed result. The measure is selected by symbol under the scorecard's measures, and the value
 * object with its optional series and period is written into the query. The first returned value
 * element becomes a string, a double or a local date-time, according to its declared type.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;
using System.Xml;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // MetricsMeasureValue
    public class metricsmeasurevalue : ExpressionFunctionBase {

        public metricsmeasurevalue(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, 6){}


        public override object evaluate() {
            string scorecardID = getMandatoryParameter<string>(0, false, false);
            string measureSymbol = getMandatoryParameter<string>(1, false, false);
            string objectName = getOptionalParameter<string>(2, "value", false, true);
            string seriesType = getOptionalParameter<string>(3, "", false, true);
            string periodType = getOptionalParameter<string>(4, "", false, true);
            bool errorIfNotFound = getOptionalParameter<bool>(5, true, false, true);

            // Create query string
            string query = objectName;
            // Empty options leave their slots blank. The defaults therefore produce value(,), and
            // a series "S" alone produces value(series="S",).
            query = query + "(" + (string.IsNullOrEmpty(seriesType) ? "" : "series=\"" + seriesType + "\"") +
                "," + (string.IsNullOrEmpty(periodType) ? "" : "period=\"" + periodType + "\"") + ")";

            ResultSet resultSet = context.getWebServicesClient().queryObjects("[" + scorecardID + "].measures", 
                "symbol=\"" + measureSymbol + "\"", "", query, "");
            if (resultSet == null ||
                resultSet.ChildElements == null ||
                resultSet.ChildElements.Length == 0) {
                    // A missing measure throws by default; passing false as the sixth argument
                    // returns null instead.
                    if (errorIfNotFound) {
                        throw new Exception("Measure with symbol \"" + measureSymbol + "\" was not found in scorecard id " + scorecardID);
                    } else {
                        return null;
                    }
            } else if (resultSet.ChildElements[0].ChildElements == null ||
                resultSet.ChildElements[0].ChildElements.Length == 0) {
                    // A measure that exists but has no value returns null regardless of the error
                    // flag.
                    return null;
            } else {
                // The first child is cast to ValueElement, so any other element type raises an
                // InvalidCastException here.
                ValueElement valueElem = (ValueElement)resultSet.ChildElements[0].ChildElements[0];
                string value = valueElem.Value;
                // The type is compared in lower case, so "Double" and "DOUBLE" both select the
                // numeric branch. Unknown types return the raw string.
                string valueType = valueElem.ValueType.ToLower();
                switch (valueType) {
                    case "string":
                        return value;
                    case "double":
                        try {
                            return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                        } catch (Exception ex) {
                            throw new Exception("Converting value \"" + value + "\" to double failed", ex);
                        }
                    case "datetime":
                        try {
                            // Local mode converts the parsed time to the machine's local time zone
                            // before returning it.
                            return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Local);
                        } catch (Exception ex) {
                            throw new Exception("Converting value \"" + value + "\" to datetime failed", ex);
                        }
                    default:
                        return value;
                }
            }
        }
    }
}
