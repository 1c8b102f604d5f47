/*
 * Deletes model elements whose ids come either from a web-services query or from a "sourceobjects"
 * property holding strings. Each id is split on dots into a model number, an object number and an
 * optional instance number. An instance number is appended to the delete parameters as InstanceId.
 * The first failed delete stops the task, so later ids are not attempted.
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

    public class modellingclientdeleteelementtask : TaskEngineTaskBase
    {
        public modellingclientdeleteelementtask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters) : base(configuration, context, commonParameters)
        {

        }

        public override void processTask()
        {
            ResultSet sourceQuery = null;
            if (!String.IsNullOrEmpty(getOptionalProperty("sourcequery", "")))
            {
                // Get data from source system
                try
                {
                    // Only the "name" attribute is requested, because nothing but each result's id
                    // is used below.
                    sourceQuery = context.getWebServicesClient().queryObjects(getOptionalProperty("sourcequery", ""), getOptionalProperty("sourcecriteria", ""), getOptionalProperty("sourcesortby", ""), "name", getOptionalProperty("sourceoptions", ""));
                }
                catch (Exception e)
                {
                    throw new Exception("Error occurred when running source query", e);
                }
            }
            else
            {
                // The expression language hands arrays over as DataArray.
                Object[] tempSourceObjects = getOptionalProperty<Object>("sourceobjects", null) is DataArray ? getOptionalProperty<DataArray>("sourceobjects", null).getData().ToArray() : getOptionalProperty<Object[]>("sourceobjects", null);
                // The value is null when neither property is set.
                if (tempSourceObjects == null) throw new Exception("Either \"sourcequery\" or \"sourceobjects\" must be defined");
                sourceQuery = new ResultSet();
                List<ResultObject> resultObjects = new List<ResultObject>();
                foreach (Object o in tempSourceObjects)
                {
                    ResultObject ro = new ResultObject();
                    // Each entry is cast to String, so a non-string entry throws
                    // InvalidCastException.
                    ro.Id = (String)o;
                    resultObjects.Add(ro);
                }
                sourceQuery.ChildElements = resultObjects.ToArray();
            }
            // A query with no results ends the task before the summary logs.
            if (sourceQuery.ChildElements == null) return;
            context.getLogger().writeLog("Found " + sourceQuery.ChildElements.Length + " source objects to delete", LogLevel.Verbose);
            foreach (ResultObject ro in sourceQuery.ChildElements)
            {
                Dictionary<string, Object> objectVariables = new Dictionary<string, object>();
                objectVariables = evaluateRowProperties(objectVariables);
                // The parameters are read afresh for each id, so an InstanceId added for one id
                // does not carry over to the next.
                string deleteParams = getOptionalProperty<string>("deleteelementparameters", "");
                int modelid = Int32.MinValue;
                int objectid = Int32.MinValue;
                int instanceid = Int32.MinValue;
                string[] idChunks = ro.Id.Split('.');
                // Valid ids have three or four parts: a.7.42.3 gives model 7, object 42 and
                // instance 3.
                if (idChunks.Length < 3 || idChunks.Length > 4) throw new Exception("Following element id is not valid to delete: " + ro.Id);
                modelid = Int32.Parse(idChunks[1]);
                objectid = Int32.Parse(idChunks[2]);
                if (idChunks.Length == 4)
                {
                    instanceid = Int32.Parse(idChunks[3]);
                    if (deleteParams == "")
                    {
                        // With no configured parameters, instance 3 yields "InstanceId=3".
                        deleteParams = "InstanceId=" + instanceid;
                    }
                    else
                    {
                        // The case-insensitive check prevents a second InstanceId entry; for
                        // example, "X=1" becomes "X=1;InstanceId=3".
                        if (deleteParams.ToLower().Contains("instanceid")) throw new Exception("Parameters already contains \"InstanceId\" and id to delete is instance id");
                        deleteParams += ";InstanceId=" + instanceid;
                    }
                }
                try
                {
                    // The instance number reaches the delete call only through deleteParams.
                    context.getModellingClient().deleteElement(modelid, objectid, deleteParams);
                }
                catch (Exception e)
                {
                    throw new Exception("Error occurred when deleting object " + ro.Id, e);
                }
            }
            context.getLogger().writeLog("Objects deleted", LogLevel.Information);
        }
    }
}
