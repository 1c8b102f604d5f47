/*
 * Builds a list of source rows, either from a web-services query or from a data set, and for each
 * row evaluates the configured attribute expressions. It then either updates the first object
 * found by the identifier query or creates a new element through the modelling client. The
 * constructor turns each configured attribute tag into an expression string. processTask merges
 * common parameters, header properties and row values into the variables those expressions see.
 * Updates take the model and object numbers from the dot-separated id, while creates need
 * "typename" and "name" attributes and a numeric "modelid" property. saveModel is called once,
 * after every row, so an exception in any row skips it.
 */
namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.Tasks
{
    using ExpressionLanguage;
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using WebServicesExtensions;
    using WebServicesExtensions.SELVANOWebServices;

    public class modellingclientcreateorupdatetask : TaskEngineTaskBase
    {
        public static string[] EXCLUDED_ATTRIBUTES_IN_CREATE = new string[] { "typename", "name" };

        /// <summary>
        /// Maps each attribute name to expression text that is evaluated once per source row; the
        /// constructor keeps the names unique.
        /// </summary>
        private Dictionary<string, string> attributeExpressions = new Dictionary<string, string>();

        public modellingclientcreateorupdatetask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters) : base(configuration, context, commonParameters)
        {
            // Each integration:attribute child element, resolved with the shared namespace
            // manager, defines one attribute.
            foreach (XElement tag in configuration.XPathSelectElements("integration:attribute", TaskEngineConfiguration.namespaceManager))
            {
                // Duplicate names are rejected at construction, so each attribute is set at most
                // once per row.
                if (attributeExpressions.ContainsKey(tag.Attribute("name").Value)) throw new Exception("Attribute \"" + tag.Attribute("name").Value + "\" appears at least two times");
                // When a tag has both "value" and "expression", the literal "value" wins and the
                // expression is ignored.
                if (tag.Attribute("value") != null)
                {
                    // A literal is wrapped as a quoted string expression. Backslashes are doubled
                    // before quotes are escaped, so the backslash added for a quote is not doubled
                    // again: It's becomes 'It\'s' and a\b becomes 'a\\b'.
                    attributeExpressions.Add(tag.Attribute("name").Value, "'" + tag.Attribute("value").Value.Replace("\\", "\\\\").Replace("'", "\\'") + "'");
                }
                else if (tag.Attribute("expression") != null)
                {
                    // The expression text is stored as written and evaluated against each row's
                    // variables.
                    attributeExpressions.Add(tag.Attribute("name").Value, tag.Attribute("expression").Value);
                }
                else
                {
                    throw new Exception("Either \"value\" or \"expression\" attribute must be defined for attribute \"" + tag.Attribute("name").Value + "\"");
                }
            }
        }

        public override void processTask()
        {
            List<Dictionary<string, Object>> sourceObjects = new List<Dictionary<string, Object>>();
            // A non-empty "sourcequery" selects the web-services source; otherwise "sourcedataset"
            // is required.
            if (!String.IsNullOrEmpty(getOptionalProperty("sourcequery", "")))
            {
                // Get data from source system
                ResultSet sourceQuery = null;
                try
                {
                    // The five properties are passed in the order query, criteria, sort,
                    // attributes, options, with an empty string for any that is missing.
                    sourceQuery = context.getWebServicesClient().queryObjects(getOptionalProperty("sourcequery", ""), getOptionalProperty("sourcecriteria", ""), getOptionalProperty("sourcesortby", ""), getOptionalProperty("sourceattributes", ""), getOptionalProperty("sourceoptions", ""));
                }
                catch (Exception e)
                {
                    // The original failure is kept as the inner exception, and the message names
                    // the source step.
                    throw new Exception("Error occurred when running source query", e);
                }
                // A null result or one with no child elements gives zero source rows, so the
                // per-row loop does nothing and only saveModel runs.
                if (sourceQuery != null && sourceQuery.ChildElements != null)
                {
                    // Process each source object
                    foreach (ResultObject o in sourceQuery.ChildElements)
                    {
                        // Get source object attributes
                        Dictionary<string, object> srcAttributes = new Dictionary<string, object>();
                        // The object id is stored under "id" first, so a returned attribute that
                        // is also named "id" overwrites it.
                        srcAttributes["id"] = o.Id;
                        if (o.ChildElements != null)
                        {
                            foreach (ValueElement attr in o.ChildElements)
                            {
                                // When two attributes share a name, the later one overwrites the
                                // earlier one.
                                srcAttributes[attr.Name] = attr.Value;
                            }
                        }
                        sourceObjects.Add(srcAttributes);
                    }
                }
            }
            else
            {
                DataSet sourceDataSet = getOptionalProperty<DataSet>("sourcedataset", null);
                if (sourceDataSet == null) throw new Exception("Either \"sourcequery\" or \"sourcedataset\" must be defined");
                for (int i = 0; i < sourceDataSet.rowsCount(); i++)
                {
                    sourceObjects.Add(sourceDataSet.getRowAsDictionary(i));
                }
            }
            context.getLogger().writeLog("Found " + sourceObjects.Count + " source objects", LogLevel.Information);
            for (int i = 0; i < sourceObjects.Count; i++)
            {
                // The variables are built fresh for each row, so one row's values never carry into
                // the next.
                Dictionary<string, Object> objectVariables = new Dictionary<string, object>();
                // Header properties override common parameters of the same name, and row values
                // override either one.
                foreach (string key in commonParameters.Keys) objectVariables.Add(key, commonParameters[key]);
                foreach (string key in headerProperties.Keys) objectVariables[key] = headerProperties[key];
                foreach (string key in sourceObjects[i].Keys) objectVariables[key] = sourceObjects[i][key];
                // evaluateRowProperties returns the dictionary the expressions will see, and its
                // result replaces the merged one.
                objectVariables = evaluateRowProperties(objectVariables);
                Dictionary<string, string> attrValues = new Dictionary<string, string>();
                foreach (string key in attributeExpressions.Keys)
                {
                    // Every configured attribute is evaluated to a string for this row; an
                    // evaluation failure propagates without being wrapped.
                    attrValues.Add(key, context.getExpressionEngine().evaluateExpression<string>(attributeExpressions[key], objectVariables));
                }
                // Resolve target object
                ResultSet identifierQuery = context.getWebServicesClient().queryObjects(getMandatoryProperty<string>("identifierquery"), getOptionalProperty<string>("identifiercriteria", ""), "", "name", getOptionalProperty<string>("identifieroptions", ""));
                // Any non-empty result counts as found, and only its first object is used; further
                // matches are ignored.
                if (identifierQuery != null && identifierQuery.ChildElements != null && identifierQuery.ChildElements.Length > 0)
                {
                    string id = ((ResultObject)identifierQuery.ChildElements[0]).Id;
                    context.getLogger().writeLog("Updating object " + id, LogLevel.Information);
                    // The target object was found
                    // Set attributes
                    string[] idChunks = id.Split('.');
                    foreach (string key in attrValues.Keys)
                    {
                        // The id needs at least three dot-separated parts, with parts 1 and 2
                        // being the model and object numbers: a.12.345 gives model 12 and object
                        // 345.
                        if (idChunks.Length < 3) throw new Exception("Model id \"" + id + "\" is not valid");
                        // A non-numeric part throws a FormatException from int.Parse, which is not
                        // wrapped.
                        int modelid = int.Parse(idChunks[1]);
                        int objectid = int.Parse(idChunks[2]);
                        try
                        {
                            // Attributes are set one call at a time, including typename and name
                            // if they are configured; the first failure stops the row and the
                            // task.
                            context.getModellingClient().setProperty(modelid, objectid, key, attrValues[key]);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error occurred when setting attribute \"" + key + "\" (SELVANO API)", e);
                        }
                    }
                }
                else
                {
                    // Target object was not found. Create new object
                    if (!attrValues.ContainsKey("typename")) throw new Exception("\"typename\" is not defined. It's needed for creating a new object.");
                    // typename and name are required only on the create path.
                    String typename = attrValues["typename"];
                    context.getLogger().writeLog("Creating object of type " + typename, LogLevel.Information);
                    if (!attrValues.ContainsKey("name")) throw new Exception("\"name\" is not defined. It's needed for creating a new object.");
                    String name = attrValues["name"];
                    // Remove attributes to exclude from create command
                    foreach (string attr in webservicescreateorupdatetask.EXCLUDED_ATTRIBUTES_IN_CREATE)
                    {
                        if (attrValues.ContainsKey(attr)) attrValues.Remove(attr);
                    }
                    // Call create
                    String[][] attributes = new String[attrValues.Count][];
                    int n = 0;
                    foreach (string key in attrValues.Keys)
                    {
                        attributes[n] = new String[] { key, attrValues[key] };  // key is the attribute name, attrValues[key] is the attribute value
                        n++;
                    }
                    int modelId = 0;
                    try
                    {
                        // The target model for a create comes from the "modelid" property, whereas
                        // an update takes the model from the found id; a non-numeric value is
                        // rethrown with its text.
                        modelId = Int32.Parse(getMandatoryProperty<string>("modelid"));
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Parsing model id \"" + getMandatoryProperty<string>("modelid") + "\" to integer failed.", e);
                    }
                    int newObjectId = 0;
                    try
                    {
                        // createElement returns the new object's number, which is paired with
                        // modelId for the property calls below.
                        newObjectId = context.getModellingClient().createElement(modelId, typename, name, getOptionalProperty<string>("createparameters", ""));
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Error occurred when creating an object (SELVANO API)", e);
                    }
                    context.getLogger().writeLog("Created object " + newObjectId, LogLevel.Verbose);
                    // The attributes still left in attrValues are set on the new element, one call
                    // each.
                    foreach (string key in attrValues.Keys)
                    {
                        try
                        {
                            context.getModellingClient().setProperty(modelId, newObjectId, key, attrValues[key]);
                            // key is the attribute name, attrValues[key] is the attribute value
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error occurred when setting attribute \"" + key + "\" after creating an object (SELVANO API)", e);
                        }
                    }
                }
            }
            // A single save covers every update and create made above.
            context.getModellingClient().saveModel();
        }
    }
}
