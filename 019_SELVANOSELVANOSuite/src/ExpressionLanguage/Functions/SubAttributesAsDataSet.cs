/*
 * Builds a table from the sub-elements of one attribute definition returned by a web services
 * object query. It takes an object path, an attribute GUID and an array of column names, and each
 * sub-element becomes one row whose cells are looked up by those column names. Keys come from the
 * sub-element's own attributes and from its child elements' attributes, all lower-cased, and a
 * column with no matching key gets null. When the query returns nothing usable, the result is an
 * empty table with the requested columns.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class subattributesasdataset : ExpressionFunctionBase
    {
        public subattributesasdataset(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, 3)
        {
        }

        public override object evaluate()
        {
            // mandatory parameters
            string sObjectPath = getMandatoryParameter<string>(0, false, false);
            string attributeGUID = getMandatoryParameter<string>(1, false, false);
            string[] columns = getMandatoryArrayParameter<string>(2, false, false);
            // The path is wrapped in square brackets before it is sent, so a path P is queried as
            // [P].
            SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices.ResultSet results = context.getWebServicesClient().queryObjects("[" + sObjectPath + "]", "", "", attributeGUID, "");

            DataSet dataSetResult = new DataSet(columns);

            // Every level is checked for null and for emptiness before it is indexed, so a missing
            // or empty level yields the empty table rather than an exception.
            if ((results != null) && (results.ChildElements != null) && (results.ChildElements.Length != 0) && (results.ChildElements[0].ChildElements != null) && (results.ChildElements[0].ChildElements.Length != 0) && (results.ChildElements[0].ChildElements[0].ChildElements != null))
            {
                // results.ChildElements[0] = definitions
                // results.ChildElements[0].ChildElements[0] = First attribute definition
                // results.ChildElements[0].ChildElements[0].ChildElements = Subelements of First attribute definition

                for (int iSubElement = 0; iSubElement < results.ChildElements[0].ChildElements[0].ChildElements.Length; iSubElement++)
                {
                    // Keys in subRow are lower-cased attribute names, and Dictionary.Add throws if
                    // the same key appears twice within one sub-element.
                    Dictionary<string, string> subRow = new Dictionary<string, string>();
                    // Elements first attributes if any
                    for (int iSATt = 0; (results.ChildElements[0].ChildElements[0].ChildElements[iSubElement].Attributes != null) && iSATt < (results.ChildElements[0].ChildElements[0].ChildElements[iSubElement].Attributes.Length); iSATt++)
                    {
                        string attName = results.ChildElements[0].ChildElements[0].ChildElements[iSubElement].Attributes[iSATt].Name.ToLower();
                        string attValue = results.ChildElements[0].ChildElements[0].ChildElements[iSubElement].Attributes[iSATt].Value;
                        subRow.Add(attName, attValue);
                    }
                    // Child elements first attributes if any
                    if (results.ChildElements[0].ChildElements[0].ChildElements[iSubElement].ChildElements != null)
                    {
                        for (int iSAChildElement = 0; iSAChildElement < results.ChildElements[0].ChildElements[0].ChildElements[iSubElement].ChildElements.Length; iSAChildElement++)
                        {
                            for (int iSAChildElementAtt = 0; (results.ChildElements[0].ChildElements[0].ChildElements[iSubElement].ChildElements[iSAChildElement].Attributes != null) && iSAChildElementAtt < (results.ChildElements[0].ChildElements[0].ChildElements[iSubElement].ChildElements[iSAChildElement].Attributes.Length); iSAChildElementAtt++)
                            {
                                // Child attributes are keyed as childname_attributename with both
                                // parts lower-cased, so a child Period with attribute Start gives
                                // the key "period_start".
                                string attName = results.ChildElements[0].ChildElements[0].ChildElements[iSubElement].ChildElements[iSAChildElement].Name.ToLower() + "_" + results.ChildElements[0].ChildElements[0].ChildElements[iSubElement].ChildElements[iSAChildElement].Attributes[iSAChildElementAtt].Name.ToLower();
                                string attValue = results.ChildElements[0].ChildElements[0].ChildElements[iSubElement].ChildElements[iSAChildElement].Attributes[iSAChildElementAtt].Value;
                                subRow.Add(attName, attValue);
                            }
                        }
                    }
                    object[] rowData = new object[columns.Length];
                    for (int iSelColumn = 0; iSelColumn < columns.Length; iSelColumn++)
                    {
                        // The lookup uses the dictionary's default case-sensitive comparison
                        // against lower-cased keys, so a column requested as "Name" never matches.
                        // For example, columns ["name","period_start","x"] on a sub-element with
                        // Name="A" and a child Period with Start="1" give the row ["A","1",null].
                        if (subRow.ContainsKey(columns[iSelColumn]))
                        {
                            rowData[iSelColumn] = subRow[columns[iSelColumn]];
                        }
                        else
                        {
                            rowData[iSelColumn] = null;
                        }


                    }
                    dataSetResult.addRow(rowData);
                }
            }

            return dataSetResult;

        }
    }
}
