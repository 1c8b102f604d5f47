/*
 * Creates or updates one object per data set row through the web-services client. The constructor
 * reads each attribute tag into an expression, an optional options string and a set-separately
 * flag. For each row, the attributes are evaluated against merged variables and split into a batch
 * group and a separate group. If the identifier query returns exactly one object, that object gets
 * setAttributes, then one setAttribute per separate attribute. Otherwise the "createcopyobjectids"
 * object is copied under the first parent attribute present. Binary attribute tags are then
 * evaluated and written to the updated or copied object.
 */
namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.Tasks
{
    using ExpressionLanguage;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using WebServicesExtensions;
    using WebServicesExtensions.SELVANOWebServices;

    public class webservicescreatecopytask : TaskEngineTaskBase
    {
        /// <summary>
        /// These names are checked in this order, and the first one present supplies the copy's
        /// parent.
        /// </summary>
        public static string[] PARENT_ATTRIBUTES = new string[] { "parentelementid", "parentscorecardid", "parentobjects" };

        /// <summary>
        /// The same names are removed from the copy attributes after the parent has been read, so
        /// they are sent only as the parent argument.
        /// </summary>
        public static string[] EXCLUDED_ATTRIBUTES_IN_COPY = new string[] { "parentelementid", "parentscorecardid", "parentobjects" };

        /// <summary>
        /// typename is not sent when updating an existing object.
        /// </summary>
        public static string[] EXCLUDED_ATTRIBUTES_IN_UPDATE = new string[] { "typename" };

        /// <summary>
        /// Maps each attribute name to its expression text; the constructor keeps the names unique.
        /// </summary>
        private Dictionary<string, string> attributeExpressions = new Dictionary<string, string>();

        /// <summary>
        /// Maps each attribute name to its literal options text, or null when the tag has none; the
        /// keys match attributeExpressions.
        /// </summary>
        private Dictionary<string, string> attributeoptionsExpressions = new Dictionary<string, string>();

        /// <summary>
        /// Maps each attribute name to whether it is set with its own call.
        /// </summary>
        private Dictionary<string, bool> setAttributeSeparatelyExpressions = new Dictionary<string, bool>();

        public webservicescreatecopytask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters) : base(configuration, context, commonParameters)
        {
            foreach (XElement tag in configuration.XPathSelectElements("integration:attribute", TaskEngineConfiguration.namespaceManager))
            {
                // The duplicate check runs before any Add, which keeps all three dictionaries
                // keyed identically.
                if (attributeExpressions.ContainsKey(tag.Attribute("name").Value)) throw new Exception("Attribute \"" + tag.Attribute("name").Value + "\" appears at least two times");
                if (tag.Attribute("value") != null)
                {
                    // Backslashes are doubled before quotes are escaped: It's becomes 'It\'s' and
                    // a\b becomes 'a\\b'.
                    attributeExpressions.Add(tag.Attribute("name").Value, "'" + tag.Attribute("value").Value.Replace("\\", "\\\\").Replace("'", "\\'") + "'");
                }
                else if (tag.Attribute("expression") != null)
                {
                    attributeExpressions.Add(tag.Attribute("name").Value, tag.Attribute("expression").Value);
                }
                else
                {
                    throw new Exception("Either \"value\" or \"expression\" attribute must be defined in attribute tag name \"" + tag.Attribute("name").Value + "\"");
                }
                if (tag.Attribute("options") == null)
                {
                    attributeoptionsExpressions.Add(tag.Attribute("name").Value, null);
                }
                else
                {
                    attributeoptionsExpressions.Add(tag.Attribute("name").Value, tag.Attribute("options").Value);
                }
                // The flag is true only for "true" in any case: "TRUE" gives true, while "yes" or
                // a missing attribute gives false.
                setAttributeSeparatelyExpressions.Add(tag.Attribute("name").Value, tag.Attribute("setseparately") != null && tag.Attribute("setseparately").Value.ToLower() == "true");
            }
        }

        public override void processTask()
        {
            List<Dictionary<string, Object>> sourceObjects = new List<Dictionary<string, Object>>();
            getOptionalProperty("sourcequery", "");
            DataSet sourceDataSet = getOptionalProperty<DataSet>("sourcedataset", null);
            // Rows come only from the data set here.
            if (sourceDataSet == null) throw new Exception("Either \"sourcequery\" or \"sourcedataset\" must be defined");
            for (int i = 0; i < sourceDataSet.rowsCount(); i++)
            {
                sourceObjects.Add(sourceDataSet.getRowAsDictionary(i));
            }
            context.getLogger().writeLog("Found " + sourceObjects.Count + " source objects", LogLevel.Information);

            for (int i = 0; i < sourceObjects.Count; i++)
            {
                Dictionary<string, Object> objectVariables = new Dictionary<string, object>();
                // Common parameters, then header properties, then row values are applied, each
                // overriding earlier ones of the same name.
                foreach (string key in commonParameters.Keys) objectVariables.Add(key, commonParameters[key]);
                foreach (string key in headerProperties.Keys) objectVariables[key] = headerProperties[key];
                foreach (string key in sourceObjects[i].Keys) objectVariables[key] = sourceObjects[i][key];
                objectVariables = evaluateRowProperties(objectVariables);
                Dictionary<string, string> attrValues = new Dictionary<string, string>();
                Dictionary<string, string> separateAttrValues = new Dictionary<string, string>();

                foreach (string key in attributeExpressions.Keys)
                {
                    try
                    {
                        // Evaluate attribute value expressions
                        string attrValue = context.getExpressionEngine().evaluateExpression<string>(attributeExpressions[key], objectVariables);
                        // Each attribute lands in exactly one of the two groups.
                        if (setAttributeSeparatelyExpressions[key])
                        {
                            separateAttrValues.Add(key, attrValue);
                        }
                        else
                        {
                            attrValues.Add(key, attrValue);
                        }
                    }
                    catch (Exception e)
                    {
                        // The failing attribute's name is added while the inner exception is kept.
                        throw new Exception("Error occurred when processing attribute \"" + key + "\"", e);
                    }
                }
                // Resolve target object, if identifier query exists
                ResultSet identifierQuery = null;
                // The property must exist but may be empty; an empty value skips the lookup and
                // always leads to a copy.
                string identifierQueryString = getMandatoryProperty<string>("identifierquery");
                if (!String.IsNullOrEmpty(identifierQueryString))
                {
                    try
                    {
                        identifierQuery = context.getWebServicesClient().queryObjects(identifierQueryString, getOptionalProperty<string>("identifiercriteria", ""), "", "name", getOptionalProperty<string>("identifieroptions", ""));
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Error occurred when running identifier query", e);
                    }
                }

                string targetObjectId = null;
                // Successfully resolved if the identifier query returned exactly one object
                if (!String.IsNullOrEmpty(identifierQueryString) && identifierQuery != null && identifierQuery.ChildElements != null && identifierQuery.ChildElements.Length == 1)
                {
                    // This branch is reached only when the query returned exactly one object.
                    targetObjectId = ((ResultObject)identifierQuery.ChildElements[0]).Id;
                    context.getLogger().writeLog("Updating object " + targetObjectId, LogLevel.Verbose);
                    // The target object was found
                    // Set attributes, skip internal ones
                    foreach (string attr in EXCLUDED_ATTRIBUTES_IN_UPDATE)
                    {
                        if (attrValues.ContainsKey(attr)) attrValues.Remove(attr);
                    }
                    // An empty parentscorecardid is dropped from the update, while a non-empty one
                    // is sent like any other attribute.
                    if (attrValues.ContainsKey("parentscorecardid") && attrValues["parentscorecardid"] == "")
                    {
                        attrValues.Remove("parentscorecardid");
                    }
                    // Each entry is a {name, value} pair, in dictionary order.
                    String[][] attributes = new String[attrValues.Count][];
                    int n = 0;
                    foreach (string key in attrValues.Keys)
                    {
                        attributes[n] = new String[] { key, attrValues[key] };  // key is the attribute name, attrValues[key] is the attribute value
                        n++;
                    }
                    string setattributeoptions = null;
                    try
                    {
                        // Evaluate setattributeoptions
                        setattributeoptions = getOptionalProperty<string>("setattributeoptions", "");
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Error occurred when evaluating setattributeoptions", e);
                    }
                    try
                    {
                        // Update attributes
                        context.getWebServicesClient().setAttributes(targetObjectId, attributes, setattributeoptions);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Error occurred when setting attributes", e);
                    }
                    // The separate attributes are set only after the batch update succeeds, one
                    // call each.
                    foreach (string attr in separateAttrValues.Keys)
                    {
                        // An attribute's own options replace the set-attribute options for that
                        // attribute only.
                        string attributeOptions = setattributeoptions;
                        if (attributeoptionsExpressions[attr] != null)
                        {
                            // The options text is passed literally and is not evaluated as an
                            // expression; for example, set-attribute options "A" with tag options
                            // "B" sends "B".
                            attributeOptions = attributeoptionsExpressions[attr];
                        }
                        try
                        {
                            context.getWebServicesClient().setAttribute(targetObjectId, attr, separateAttrValues[attr], attributeOptions);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error occurred when setting attribute " + attr, e);
                        }
                    }
                    context.getLogger().writeLog("Updated object " + targetObjectId, LogLevel.Verbose);
                }
                else
                {
                    // Target object was not found or identifier query is not defined. Create new object by copying
                    if (identifierQuery != null && identifierQuery.ChildElements != null && identifierQuery.ChildElements.Length > 1)
                    {
                        // Two or more matches are an error, while zero matches or a skipped query
                        // fall through to the copy.
                        throw new Exception("Identifying query returned more than one object. Query: \"" + getMandatoryProperty<string>("identifierquery") + "\"");
                    }
                    context.getLogger().writeLog("Copying object " + getMandatoryProperty<string>("createcopyobjectids"), LogLevel.Verbose);
                    // No key can sit in both groups, so the union has distinct keys and
                    // ToDictionary never sees a duplicate.
                    Dictionary<string, string> allAttributes = attrValues.Union(separateAttrValues).ToDictionary(pair => pair.Key, pair => pair.Value);
                    // Get parent
                    string parent = "";
                    foreach (string parentAttrName in PARENT_ATTRIBUTES)
                    {
                        if (allAttributes.ContainsKey(parentAttrName))
                        {
                            // If both parentscorecardid and parentobjects are present,
                            // parentscorecardid wins because it is earlier in the list; an empty
                            // value still wins.
                            parent = allAttributes[parentAttrName];
                            break;
                        }
                    }
                    // Remove attributes to exclude from copy command
                    foreach (string attr in EXCLUDED_ATTRIBUTES_IN_COPY)
                    {
                        if (allAttributes.ContainsKey(attr)) allAttributes.Remove(attr);
                    }
                    // Call copy
                    String[][] attributes = new String[allAttributes.Count][];
                    int n = 0;
                    foreach (string key in allAttributes.Keys)
                    {
                        // Separate attributes go into this single copy call with the rest, without
                        // their per-attribute options.
                        attributes[n] = new String[] { key, allAttributes[key] };  // key is the attribute name, attrValues[key] is the attribute value
                        n++;
                    }
                    try
                    {
                        // The copy's new id becomes targetObjectId, so the binary data below is
                        // written to the copy.
                        targetObjectId = context.getWebServicesClient().createCopy(getMandatoryProperty<string>("createcopyobjectids"), parent, attributes, getOptionalProperty<string>("createcopyoptions", ""));
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Error occurred when copying an object", e);
                    }
                    context.getLogger().writeLog("Copied object " + targetObjectId, LogLevel.Information);
                }
                // This step runs for updated and copied objects alike, and the tags are re-read
                // from the configuration for each row.
                foreach (XElement tag in configuration.XPathSelectElements("integration:binaryattribute", TaskEngineConfiguration.namespaceManager))
                {
                    // Every binaryattribute tag must carry name, expression, mimetype and filename
                    // attributes.
                    string attributeName = tag.Attribute("name").Value;
                    string valueExpression = tag.Attribute("expression").Value;
                    string mimeTypeExpression = tag.Attribute("mimetype").Value;
                    string filenameExpression = tag.Attribute("filename").Value;
                    object valueResult = context.getExpressionEngine().evaluateExpression<object>(valueExpression, objectVariables);
                    // A DataFile is unwrapped to its data before the type check.
                    if (valueResult is DataFile) valueResult = ((DataFile)valueResult).getData();
                    string mimeTypeResult = context.getExpressionEngine().evaluateExpression<string>(mimeTypeExpression, objectVariables);
                    string filenameResult = context.getExpressionEngine().evaluateExpression<string>(filenameExpression, objectVariables);
                    // A null value skips this tag, leaving the binary attribute untouched.
                    if (valueResult != null)
                    {
                        // Only arrays pass this check, and the cast below requires byte[].
                        if (!valueResult.GetType().IsArray) throw new Exception("Data for binaryattribute must be byte array");
                        string options = "";
                        // The tag's "options" attribute is passed as the options string, or an
                        // empty string when the tag has none.
                        if (tag.Attribute("options") != null)
                        {
                            options = tag.Attribute("options").Value;
                        }
                        BinaryData bd = new BinaryData();
                        bd.Content = (byte[])valueResult;
                        bd.MimeType = mimeTypeResult;
                        bd.FileName = filenameResult;
                        try
                        {
                            // The tag's options text is passed literally, with an empty string
                            // when the tag has none.
                            context.getWebServicesClient().setBinaryData(targetObjectId, attributeName, bd, options);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error occurred when setting binary data", e);
                        }
                    }
                }
            }
        }
    }
}
