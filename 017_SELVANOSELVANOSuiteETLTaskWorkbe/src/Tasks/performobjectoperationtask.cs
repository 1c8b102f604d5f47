/*
 * Runs a named web-services object operation on one or more object ids. The ids come from every
 * row of a "dataset" property or, when there is none, from the "objectid", "operation" and
 * "options" properties. An id value may be a single string or an array of strings, and DataArray
 * values are first turned into object arrays. Each id gets its own performObjectOperation call and
 * log line.
 */
namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.Tasks
{
    using ExpressionLanguage;
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using WebServicesExtensions;

    public class performobjectoperationtask : TaskEngineTaskBase
    {
        public performobjectoperationtask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters) : base(configuration, context, commonParameters)
        {

        }

        public override void processTask()
        {
            // Check if taks has dataset defined
            DataSet operationDataSet = getOptionalProperty<DataSet>("dataset", null);
            if (operationDataSet != null)
            {
                // The column numbers are looked up once; each row supplies its own objectid,
                // operation and options.
                int columnNumberObjectId = operationDataSet.getColumnNumber("objectid");
                int columnNumberOperation = operationDataSet.getColumnNumber("operation");
                int columnNumberOptions = operationDataSet.getColumnNumber("options");
                for (int i = 0; i < operationDataSet.rowsCount(); i++)
                {
                    // Data set takes precedence over given parameters
                    object objectId = operationDataSet.getCell(i, columnNumberObjectId);
                    // The expression language hands arrays over as DataArray.
                    if (objectId is DataArray) objectId = ((DataArray)objectId).getData().ToArray();
                    // The operation and options cells are cast to string, so a non-string cell
                    // throws.
                    string operationName = (string)operationDataSet.getCell(i, columnNumberOperation);
                    string operationOptions = (string)operationDataSet.getCell(i, columnNumberOptions);
                    if (objectId is string)
                    {
                        context.getWebServicesClient().performObjectOperation((string)objectId, operationName, operationOptions);
                        context.getLogger().writeLog("PerformObjectOperation executed", LogLevel.Verbose);
                    }
                    else if (objectId.GetType().IsArray)
                    {
                        // foreach casts each element to string, so a non-string element throws
                        // InvalidCastException and stops the remaining ids.
                        foreach (string id in (Object[])objectId)
                        {
                            context.getWebServicesClient().performObjectOperation(id, operationName, operationOptions);
                            context.getLogger().writeLog("PerformObjectOperation executed", LogLevel.Verbose);
                        }
                    }
                    else
                    {
                        // For example, a numeric id cell reaches this branch.
                        throw new Exception("Object id data type is not valid");
                    }
                }
            }
            else
            {
                object objectId = getOptionalProperty<object>("objectid", null);
                if (objectId is DataArray) objectId = ((DataArray)objectId).getData().ToArray();
                // Missing operation and options default to empty strings, which are passed as they
                // are.
                string operationName = getOptionalProperty<string>("operation", "");
                string operationOptions = getOptionalProperty<string>("options", "");
                if (objectId is string)
                {
                    context.getWebServicesClient().performObjectOperation((string)objectId, operationName, operationOptions);
                    context.getLogger().writeLog("PerformObjectOperation executed", LogLevel.Verbose);
                }
                else if (objectId.GetType().IsArray)
                {
                    foreach (string id in (Object[])objectId)
                    {
                        context.getWebServicesClient().performObjectOperation(id, operationName, operationOptions);
                        context.getLogger().writeLog("PerformObjectOperation executed", LogLevel.Verbose);
                    }
                }
                else
                {
                    throw new Exception("Object id data type is not valid or is null");
                }
            }
            // This line is reached only when every call has succeeded.
            context.getLogger().writeLog("PerformObjectOperation executed successfully", LogLevel.Verbose);
        }
    }
}
