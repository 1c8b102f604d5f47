/*
 * Queries the web services client for one object's values in a named series. Returns the first
 * attribute of the last value element that has at least two attributes. The value is read from a
 * fixed nesting four child levels below the result set, and an empty string is returned when that
 * path or such an element is missing.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // LatestValuePeriod
    public class latestvalueperiod : ExpressionFunctionBase {

        public latestvalueperiod(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, 2){}

        public override object evaluate() {
            string objectId = getMandatoryParameter<string>(0, false, false);
            string seriesSymbol = getMandatoryParameter<string>(1, false, false);
            
            // The object id is put inside square brackets and the series symbol inside double
            // quotes in the query text, exactly as given.
            ResultSet resultSet = context.getWebServicesClient().queryObjects("[" + objectId + "]", "", "", "values(series=\"" + seriesSymbol + "\")", "");
            if (resultSet != null &&
                resultSet.ChildElements != null && 
                resultSet.ChildElements.Length > 0 && 
                resultSet.ChildElements[0].ChildElements != null && 
                resultSet.ChildElements[0].ChildElements.Length > 0 &&
                resultSet.ChildElements[0].ChildElements[0].ChildElements != null &&
                resultSet.ChildElements[0].ChildElements[0].ChildElements.Length > 0 &&
                resultSet.ChildElements[0].ChildElements[0].ChildElements[0].ChildElements != null) {
                    // The loop walks from the end, so later elements win. With three elements
                    // where only the middle one has two attributes, the middle one's first
                    // attribute is returned. If the innermost level is empty, the loop runs zero
                    // times.
                    for (int valueIndex = resultSet.ChildElements[0].ChildElements[0].ChildElements[0].ChildElements.Length - 1; valueIndex > -1; valueIndex--) {
                        if (resultSet.ChildElements[0].ChildElements[0].ChildElements[0].ChildElements[valueIndex].Attributes != null &&
                            resultSet.ChildElements[0].ChildElements[0].ChildElements[0].ChildElements[valueIndex].Attributes.Length > 1) {    
                        return resultSet.ChildElements[0].ChildElements[0].ChildElements[0].ChildElements[valueIndex].Attributes[0].Value;
                        }
                    }
            }
            return "";
        }
    }
}
