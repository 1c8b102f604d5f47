/*
 * Deletes objects through the web services client, taking their ids from either a source query or
 * a sourceobjects list. Both paths build a ResultSet whose child elements carry the ids, so a
 * single loop deletes them alike. Each id gets its own deleteObject call, and the first failure is
 * rethrown with that id, leaving the rest undeleted.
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

    public class webservicesdeleteobjecttask : TaskEngineTaskBase
    {
        public webservicesdeleteobjecttask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters)
            : base(configuration, context, commonParameters)
        {
        }

        public override void processTask()
        {
            ResultSet resultSet = null;
            // A non-empty sourcequery takes precedence over sourceobjects.
            if (!String.IsNullOrEmpty(getOptionalProperty<string>("sourcequery", "")))
            {
                try
                {
                    // Only the name attribute is requested, since the deletion loop reads nothing
                    // but each object's id.
                    resultSet = context.getWebServicesClient().queryObjects(getOptionalProperty<string>("sourcequery", ""), getOptionalProperty<string>("sourcecriteria", ""), "", "name", getOptionalProperty<string>("sourceoptions", ""));
                }
                catch (Exception exception)
                {
                    throw new Exception("Error occurred when running source query", exception);
                }
            }
            else
            {
                // The expression language hands arrays over as DataArray.
                object[] sourceObjects = getOptionalProperty<object>("sourceobjects", null) is DataArray ? getOptionalProperty<DataArray>("sourceobjects", null).getData().ToArray() : getOptionalProperty<object[]>("sourceobjects", null);
                // This happens when the property is absent, given the null default.
                if (sourceObjects == null)
                {
                    throw new Exception("Either \"sourcequery\" or \"sourceobjects\" must be defined");
                }

                resultSet = new ResultSet();
                List<ResultObject> objects = new List<ResultObject>();
                foreach (object o in sourceObjects)
                {
                    ResultObject resultObject = new ResultObject();
                    // Each list item must be a string id; any other item type fails this cast.
                    resultObject.Id = (string)o;
                    objects.Add(resultObject);
                }

                resultSet.ChildElements = objects.ToArray();
            }

            // A query that returns no child elements ends the task quietly, without the deletion
            // log lines.
            if (resultSet.ChildElements == null)
            {
                return;
            }

            context.getLogger().writeLog("Found " + resultSet.ChildElements.Length + " source objects to delete", LogLevel.Verbose);
            foreach (ResultObject resultObject in resultSet.ChildElements)
            {
                Dictionary<string, object> localizedCommonParameters = new Dictionary<string, object>();
                localizedCommonParameters = evaluateRowProperties(localizedCommonParameters);
                // The options are read again for each object before its delete call.
                string options = getOptionalProperty<string>("deleteobjectoptions", "");
                try
                {
                    context.getWebServicesClient().deleteObject(resultObject.Id, options);
                }
                catch (Exception exception)
                {
                    throw new Exception("Error occurred when deleting object " + resultObject.Id, exception);
                }
            }

            context.getLogger().writeLog("Objects deleted", LogLevel.Verbose);
        }
    }
}
