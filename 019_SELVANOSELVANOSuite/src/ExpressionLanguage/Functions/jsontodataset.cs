/*
 * Converts JSON text into a dataset. The text is read through JsonReaderWriterFactory, which maps
 * JSON to XML elements that carry a type attribute. Each child of the root, which for a top-level
 * JSON array means each item, becomes one row. Column names come from the first row's members, and
 * every later row may use only those names. Each value is converted according to its JSON type,
 * and arrays and nested objects are rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.Serialization.Json;
using SELVANO.SELVANOSuite.Utilities;
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;
using System.Globalization;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class jsontodataset : ExpressionFunctionBase
    {
        public jsontodataset(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, IDictionary<string, Object> contextArguments) : base(args, context, contextArguments, 1, 1) { }

        public override Object evaluate()
        {

            string data = getMandatoryParameter<string>(0, true, true);
            if (string.IsNullOrEmpty(data))
                return null;


            XElement xml = null;
            try
            {
                // The string is encoded as UTF-8 bytes for the JSON reader, which runs with
                // default reader quotas.
                xml = XElement.Load(JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(data), new XmlDictionaryReaderQuotas()));
            }
            catch(Exception e)
            {
                // Any parse failure is rethrown with the original exception as the inner
                // exception.
                throw new Exception("Error in parsing JSON data", e);
            }

            // An empty JSON array gives a dataset with no columns and no rows.
            if (xml.Elements().Count() == 0)
                return new DataSet(new string[] { });

            List<string> cols = new List<string>();
            // Only the first row sets the columns, so a key that first appears in a later row
            // makes the conversion throw.
            foreach (XElement e in xml.Elements().First().Elements()) {
                cols.Add(e.Name.LocalName);
            }
            var rows = xml.Elements();

            DataSet result = new DataSet(cols.ToArray());

            int rowIndex = 0;
            foreach (var row in rows) { 
                // Slots stay null for columns that a row leaves out or gives as JSON null.
                object[] data2 = new object[cols.Count()];
                // Descendants also covers nested elements, but a nested object or array element is
                // reached first and is rejected by its own type.
                foreach (var element in row.Descendants()) {
                    string colName = element.Name.LocalName;
                    var typeElement = element.Attribute("type");
                    if (typeElement == null)
                        throw new Exception("Found XML node which doesn't contain \"type\" attribute");
                    string type = typeElement.Value;
                    string value = element.Value;

                    int index = result.getColumnNumber(colName);
                    if (index == -1)
                        throw new Exception("Found column \"" + colName + "\" which was not in the first data row (all row must have same column names)");

                    switch (type)
                    {
                        case "array":
                            throw new Exception("Cannot convert array (row: " + rowIndex + ", column: " + colName + ")");
                        case "object":
                            throw new Exception("Cannot convert object (row: " + rowIndex + ", column: " + colName + ")");
                        case "boolean":
                            // Any text other than exactly true is read as false.
                            data2[index] = value == "true" ? true : false;
                            break;
                        case "number":
                            // A value with a decimal point or an exponent becomes a double, any other
                            // becomes a long, so 3.0 and 3 end up with different types.
                            if (value.Contains(".") || value.Contains("e") || value.Contains("E")) {
                                try
                                {
                                    // Invariant culture makes the dot the decimal separator
                                    // whatever the server's locale, so 1e3 becomes 1000.0.
                                    data2[index] = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                                }
                                catch(Exception ex)
                                {
                                    throw new Exception("Error in converting \"" + value + "\" to double", ex);
                                }
                            } else
                            {
                                try
                                {
                                    // A whole number too large for a long fails here and is
                                    // reported together with the value.
                                    data2[index] = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error in converting \"" + value + "\" to integer", ex);
                                }
                            }
                            break;
                        case "string":
                            data2[index] = value;
                            break;
                        case "null":
                            // JSON null leaves the slot null.
                            break;
                        default:
                            throw new Exception("Found incompatible type \"" + type + "\" (row: " + rowIndex + ", column: " + colName + ")");

                    }
                }
                result.addRow(data2);
                // rowIndex is used only in the error messages.
                rowIndex++;
            }
            return result;
        }
    }
}
