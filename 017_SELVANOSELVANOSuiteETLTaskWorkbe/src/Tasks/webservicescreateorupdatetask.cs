/*
 * Creates or updates objects through the web services client, one per source row, where rows come
 * from a source query or a dataset. The constructor turns each configured attribute element into
 * entries in three dictionaries keyed by attribute name, and processTask reads them for every row.
 * For each row, common parameters, header properties and row values are merged, the attribute
 * expressions are evaluated against the result, and an identifier query decides the path: update
 * the single match, or create a new object. Binary attributes are then evaluated and uploaded to
 * the id from either path. Any failure is rethrown with context and ends processing of the
 * remaining rows.
 */
namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.Tasks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using SELVANO.SELVANOSuite.ExpressionLanguage;
    using SELVANO.SELVANOSuite.WebServicesExtensions;
    using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

    public class webservicescreateorupdatetask : TaskEngineTaskBase
    {
        /// <summary>
        /// Order matters: on create, the first of these names present among the evaluated
        /// attributes supplies the parent; if both parentelementid and parentobjects are defined,
        /// parentelementid wins.
        /// </summary>
        public static string[] PARENT_ATTRIBUTES = new string[] { "parentelementid", "parentscorecardid", "parentobjects" };
        /// <summary>
        /// These are stripped from the attribute list passed to createObject, because typename,
        /// name and parent are passed to it as separate arguments.
        /// </summary>
        public static string[] EXCLUDED_ATTRIBUTES_IN_CREATE = new string[]
            {
                "parentelementid",
                "parentscorecardid",
                "parentobjects",
                "typename",
                "name"
            };

        /// <summary>
        /// On update only typename is dropped, so name and any non-empty parent attribute stay in
        /// the batch sent to setAttributes.
        /// </summary>
        public static string[] EXCLUDED_ATTRIBUTES_IN_UPDATE = new string[]
            {
                "typename"
            };

        /// <summary>
        /// Maps attribute name to expression text; a literal value is stored as a quoted string
        /// literal so every entry goes through the same expression evaluation.
        /// </summary>
        private Dictionary<string, string> attributeExpressions = new Dictionary<string, string>();
        /// <summary>
        /// Maps attribute name to its own options string, or null when none is configured; only
        /// separately set attributes on the update path read it.
        /// </summary>
        private Dictionary<string, string> attributeoptionsExpressions = new Dictionary<string, string>();
        /// <summary>
        /// Maps attribute name to whether it is sent in its own setAttribute call instead of in the
        /// batch.
        /// </summary>
        private Dictionary<string, bool> setAttributeSeparatelyExpressions = new Dictionary<string, bool>();
        public webservicescreateorupdatetask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters)
            : base(configuration, context, commonParameters)
        {
            foreach (XElement n in configuration.XPathSelectElements("integration:attribute", TaskEngineConfiguration.namespaceManager))
            {
                // Rejecting duplicate names here keeps the Add calls below from failing on the
                // same key in any of the three dictionaries.
                if (attributeExpressions.ContainsKey(n.Attribute("name").Value))
                {
                    throw new Exception("Attribute \"" + n.Attribute("name").Value + "\" appears at least two times");
                }

                if (n.Attribute("value") != null)
                {
                    // Backslashes are escaped before single quotes so that the backslashes added
                    // for quotes are not doubled; for example, the value It's becomes 'It\'s'.
                    attributeExpressions.Add(n.Attribute("name").Value, "'" + n.Attribute("value").Value.Replace("\\", "\\\\").Replace("'", "\\'") + "'");
                }
                else if (n.Attribute("expression") != null)
                {
                    attributeExpressions.Add(n.Attribute("name").Value, n.Attribute("expression").Value);
                }
                else
                {
                    throw new Exception("Either \"value\" or \"expression\" attribute must be defined in attribute tag name \"" + n.Attribute("name").Value + "\"");
                }

                if (n.Attribute("options") == null)
                {
                    attributeoptionsExpressions.Add(n.Attribute("name").Value, null);
                }
                else
                {
                    attributeoptionsExpressions.Add(n.Attribute("name").Value, n.Attribute("options").Value);
                }

                // Only the text "true" in any letter case enables separate setting; any other
                // value or a missing attribute gives false.
                setAttributeSeparatelyExpressions.Add(n.Attribute("name").Value, n.Attribute("setseparately") != null && n.Attribute("setseparately").Value.ToLower() == "true");
            }
        }

        public override void processTask()
        {
            List<Dictionary<string, object>> source = new List<Dictionary<string, object>>();
            // A non-empty sourcequery takes precedence, and sourcedataset is read only when it is
            // empty.
            string sourceQuery = getOptionalProperty<string>("sourcequery", "");
            if (!string.IsNullOrEmpty(sourceQuery))
            {
                ResultSet resultSet = null;
                try
                {
                    resultSet = context.getWebServicesClient().queryObjects(sourceQuery, getOptionalProperty<string>("sourcecriteria", ""), getOptionalProperty<string>("sourcesortby", ""), getOptionalProperty<string>("sourceattributes", ""), getOptionalProperty<string>("sourceoptions", ""));
                }
                catch (Exception exception)
                {
                    throw new Exception("Error occurred when running source query", exception);
                }

                // A null result set or one with no child elements yields zero rows without an
                // error.
                if (resultSet != null && resultSet.ChildElements != null)
                {
                    foreach (ResultObject resultObject in resultSet.ChildElements)
                    {
                        // Each row holds the object id under "id" plus one entry per value
                        // element; every child element is cast to ValueElement, and a value
                        // element named "id" would replace the object id.
                        Dictionary<string, object> u = new Dictionary<string, object>();
                        u["id"] = resultObject.Id;
                        if (resultObject.ChildElements != null)
                        {
                            foreach (GenericElement ge in resultObject.ChildElements)
                            {
                                ValueElement valueElement = (ValueElement)ge;
                                u[valueElement.Name] = valueElement.Value;
                            }
                        }

                        source.Add(u);
                    }
                }
            }
            else
            {
                DataSet dataSet = getOptionalProperty<DataSet>("sourcedataset", null);
                if (dataSet == null)
                {
                    throw new Exception("Either \"sourcequery\" or \"sourcedataset\" must be defined");
                }

                for (int i = 0; i < dataSet.rowsCount(); i++)
                {
                    source.Add(dataSet.getRowAsDictionary(i));
                }
            }

            context.getLogger().writeLog("Found " + source.Count + " source objects", LogLevel.Information);
            for (int i = 0; i < source.Count; i++)
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                Dictionary<string, string> separateAttributes = new Dictionary<string, string>();
                Dictionary<string, object> localizedCommonParameters = new Dictionary<string, object>();
                foreach (string k in commonParameters.Keys)
                {
                    // Header properties override common parameters of the same name, and row values
                    // below override both.
                    localizedCommonParameters.Add(k, commonParameters[k]);                    
                }

                foreach (string k in headerProperties.Keys)
                {
                    localizedCommonParameters[k] = headerProperties[k];
                }

                foreach (string k in source[i].Keys)
                {
                    localizedCommonParameters[k] = source[i][k];
                }

                // The dictionary returned here replaces the merged one and is used for every
                // expression of this row, including the binary attributes.
                localizedCommonParameters = evaluateRowProperties(localizedCommonParameters);
                foreach (string k in attributeExpressions.Keys)
                {
                    try
                    {
                        // Each expression is evaluated as a string; a failure is rethrown with the
                        // attribute name so the broken configuration entry can be found.
                        string value = context.getExpressionEngine().evaluateExpression<string>(attributeExpressions[k], localizedCommonParameters);
                        // Each attribute lands in exactly one of the two dictionaries, so their
                        // keys never overlap.
                        if (setAttributeSeparatelyExpressions[k])
                        {
                            separateAttributes.Add(k, value);
                        }
                        else
                        {
                            attributes.Add(k, value);
                        }
                    }
                    catch (Exception exception)
                    {
                        throw new Exception("Error occurred when processing attribute \"" + k + "\"", exception);
                    }
                }

                ResultSet resultSet = null;
                // The property must exist, but an empty value skips the query entirely, which
                // sends every row down the create path.
                string identifierquery = getMandatoryProperty<string>("identifierquery");
                if (!string.IsNullOrEmpty(identifierquery))
                {
                    try
                    {
                        resultSet = context.getWebServicesClient().queryObjects(identifierquery, getOptionalProperty<string>("identifiercriteria", ""), "", "name", getOptionalProperty<string>("identifieroptions", ""));
                    }
                    catch (Exception exception)
                    {
                        throw new Exception("Error occurred when running identifier query", exception);
                    }
                }

                string id = null;
                // Exactly one match means update; no query, a null result or zero matches means
                // create; more than one match is rejected below.
                if (!string.IsNullOrEmpty(identifierquery) && resultSet != null && resultSet.ChildElements != null
                    && resultSet.ChildElements.Length == 1)
                {
                    id = ((ResultObject)resultSet.ChildElements[0]).Id;
                    context.getLogger().writeLog("Updating object " + id, LogLevel.Verbose);
                    foreach (string a in EXCLUDED_ATTRIBUTES_IN_UPDATE)
                    {
                        if (attributes.ContainsKey(a))
                        {
                            attributes.Remove(a);
                        }
                    }

                    // An empty parentscorecardid is not sent on update, while a non-empty one
                    // stays in the batch.
                    if (attributes.ContainsKey("parentscorecardid") && attributes["parentscorecardid"] == "")
                    {
                        attributes.Remove("parentscorecardid");
                    }

                    // Builds [name, value] pairs in dictionary enumeration order; setAttributes is
                    // called even when the array is empty.
                    string[][] attributesArray = new string[attributes.Count][];
                    {
                        int j = 0;
                        foreach (string k in attributes.Keys)
                        {
                            attributesArray[j] = new string[] { k, attributes[k] };
                            j++;
                        }

                        {
                            string options = null;
                            try
                            {
                                // Kept as the default for the separately set attributes below; an
                                // attribute-specific options value replaces it for that attribute
                                // only.
                                options = getOptionalProperty<string>("setattributeoptions", "");
                            }
                            catch (Exception exception)
                            {
                                throw new Exception("Error occurred when evaluating setattributeoptions", exception);
                            }

                            try
                            {
                                context.getWebServicesClient().setAttributes(id, attributesArray, options);
                            }
                            catch (Exception exception)
                            {
                                throw new Exception("Error occurred when setting attributes", exception);
                            }

                            // Separate attributes are set one at a time after the batch call, so
                            // they are applied after the batched values.
                            foreach (string attributeName in separateAttributes.Keys)
                            {
                                // The attribute's own options override the setattributeoptions
                                // default; for example, with a default of "A" and an attribute
                                // options value of "B", that attribute's call gets "B".
                                string attributeOptions = options;
                                if (attributeoptionsExpressions[attributeName] != null)
                                {
                                    attributeOptions = attributeoptionsExpressions[attributeName];
                                }

                                try
                                {
                                    context.getWebServicesClient().setAttribute(id, attributeName, separateAttributes[attributeName], attributeOptions);
                                }
                                catch (Exception exception)
                                {
                                    throw new Exception("Error occurred when setting attribute " + attributeName, exception);
                                }
                            }

                            context.getLogger().writeLog("Updated object " + id, LogLevel.Information);
                        }
                    }
                }
                else
                {
                    // Reaching this branch with more than one match means the row is ambiguous, so
                    // the whole task stops rather than guessing a target.
                    if (resultSet != null && resultSet.ChildElements != null && resultSet.ChildElements.Length > 1)
                    {
                        throw new Exception("Identifying query returned more than one object. Query: \"" + getMandatoryProperty<string>("identifierquery") + "\"");
                    }

                    // Batch and separate attributes are merged for create, where the separate flag
                    // has no effect; because their keys are disjoint, ToDictionary meets no
                    // duplicate keys.
                    Dictionary<string, string> attributesToCreate = attributes.Union(separateAttributes).ToDictionary(pair => pair.Key, pair => pair.Value);
                    if (!attributesToCreate.ContainsKey("typename"))
                    {
                        throw new Exception("Attribute \"typename\" is not defined. It's needed for creating new object.");
                    }

                    // Both typename and name are required only on the create path, and their
                    // values are read before the excluded names are removed.
                    string typename = attributesToCreate["typename"];
                    context.getLogger().writeLog("Creating object of type " + typename, LogLevel.Verbose);
                    if (!attributesToCreate.ContainsKey("name"))
                    {
                        throw new Exception("Attribute \"name\" is not defined. It's needed for creating new object.");
                    }

                    string name = attributesToCreate["name"];
                    // The parent stays an empty string when none of the parent attributes was
                    // configured.
                    string parent = "";
                    foreach (string a in PARENT_ATTRIBUTES)
                    {
                        if (attributesToCreate.ContainsKey(a))
                        {
                            parent = attributesToCreate[a];
                            break;
                        }
                    }

                    foreach (string a in EXCLUDED_ATTRIBUTES_IN_CREATE)
                    {
                        if (attributesToCreate.ContainsKey(a))
                        {
                            attributesToCreate.Remove(a);
                        }
                    }

                    string[][] attributesArray = new string[attributesToCreate.Count][];
                    {
                        int j = 0;
                        foreach (string k in attributesToCreate.Keys)
                        {
                            attributesArray[j] = new string[] { k, attributesToCreate[k] };
                            j++;
                        }

                        try
                        {
                            // createnamespace is required only on this path, and the returned id
                            // is the one the binary attributes below are written to.
                            id = context.getWebServicesClient().createObject(getMandatoryProperty<string>("createnamespace"), typename, name, parent, attributesArray, getOptionalProperty<string>("createobjectoptions", ""));
                        }
                        catch (Exception exception)
                        {
                            throw new Exception("Error occurred when creating an object", exception);
                        }

                        context.getLogger().writeLog("Created object of type " + typename + ", id " + id, LogLevel.Verbose);
                    }
                }

                // Binary attributes are processed for every row after the update or create, using
                // that row's id; all four of name, expression, mimetype and filename must be
                // present on the element.
                foreach (XElement n in configuration.XPathSelectElements("integration:binaryattribute", TaskEngineConfiguration.namespaceManager))
                {
                    string name = n.Attribute("name").Value;
                    string dataExpression = n.Attribute("expression").Value;
                    string mimetypeExpression = n.Attribute("mimetype").Value;
                    string filenameExpression = n.Attribute("filename").Value;

                    // The mimetype and filename expressions are evaluated even when the data turns
                    // out null.
                    object data = context.getExpressionEngine().evaluateExpression<object>(dataExpression, localizedCommonParameters);
                    // A DataFile result is unwrapped to its content before the array check.
                    if (data is DataFile) data = ((DataFile)data).getData();
                    string mimetype = context.getExpressionEngine().evaluateExpression<string>(mimetypeExpression, localizedCommonParameters);
                    string filename = context.getExpressionEngine().evaluateExpression<string>(filenameExpression, localizedCommonParameters);
                    // Null data skips this binary attribute without an error.
                    if (data != null)
                    {
                        if (!data.GetType().IsArray)
                        {
                            throw new Exception("Data for binaryattribute must be byte array");
                        }

                        // Options for a binary attribute are taken as literal text, not evaluated
                        // as an expression.
                        string options = "";
                        if (n.Attribute("options") != null)
                        {
                            options = n.Attribute("options").Value;
                        }

                        BinaryData binaryData = new BinaryData();
                        binaryData.Content = (byte[])data;
                        binaryData.MimeType = mimetype;
                        binaryData.FileName = filename;
                        try
                        {
                            context.getWebServicesClient().setBinaryData(id, name, binaryData, options);
                        }
                        catch (Exception exception)
                        {
                            throw new Exception("Error occurred when setting binary data", exception);
                        }
                    }
                }
            }
        }
    }
}
