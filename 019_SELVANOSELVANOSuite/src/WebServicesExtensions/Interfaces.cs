/*
 * Contracts for the services a context manager hands out: web services, modelling and metrics
 * clients, the expression engine, a logger, a file store and a screenshot service, along with
 * string application settings. IContextManager, IFileStore, ILogger, IMetricsClient and
 * IModellingClient extend IDisposable, so each can be released with a using block.
 */
using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Values run from NoCache (0) to OnlyCache (2).
    /// </summary>
    public enum FileStoreMode
    {
        NoCache = 0,
        Cache = 1,
        OnlyCache = 2,
    }

    public interface IContextManager : IDisposable
    {
        /// <summary>
        /// getsessionid checks this for null before use and treats a missing client as having no
        /// session.
        /// </summary>
        IWebServicesClient getWebServicesClient();
        IModellingClient getModellingClient();
        IMetricsClient getMetricsClient();
        SELVANO.SELVANOSuite.ExpressionLanguage.IExpressionEngine getExpressionEngine();
        void setLogger(ILogger logger);
        ILogger getLogger();
        IFileStore getFileStore();
        IWebpageScreenshotService getWebpageScreenshotService();
        string getMandatoryNotEmptyApplicationSetting(string settingName);
        string getMandatoryApplicationSetting(string settingName, string errorMessage = "");
        /// <summary>
        /// defaultValue is null unless the caller passes one.
        /// </summary>
        string getOptionalApplicationSetting(string settingName, string defaultValue = null);
        void setApplicationSetting(string name, string value);
        Dictionary<string, string> getApplicationSettings();
    }

    public interface IFileStore : IDisposable
    {
        byte[] getFileAsByteArray(string filePath);
        string getFileAsString(string filePath);
        bool existsFile(string filePath);
        void readFilesToCache();
    }

    public interface ILogger : IDisposable
    {
        /// <summary>
        /// Each line carries a LogLevel from None to Verbose.
        /// </summary>
        void writeLog(string logLine, LogLevel logLevel);
        string[] getLog(string dateFormat);
    }

    public interface IMetricsClient : IDisposable
    {
        /// <summary>
        /// Models are identified by integer id, and getModelIdByName maps a model name to the id
        /// the other calls take.
        /// </summary>
        void openModel(int modelId);
        void refreshDrillDown(int modelId, int targetObjectId);
        void applyInheritanceProperties(int modelId, int scorecardId, string applyParameter, int applyWholeChain);
        void recalculate(int modelId, int periodId, object date);
        int getModelIdByName(string modelName);
    }

    public interface IModellingClient : IDisposable
    {
        void openModel(int modelId);
        void saveModel();
        void closeModelWithoutSaving();
        /// <summary>
        /// Returns an int id for the new element, and the other calls take element ids of the same
        /// type.
        /// </summary>
        int createElement(int modelId, string typename, string elementName, string parameters);
        string createInstance(int modelId, int elementId, string parameters);
        void setProperty(int modelId, int elementId, string propertyName, object value);
        object getProperty(int modelId, int elementId, string propertyName);
        int deleteElement(int modelId, int elementId, string parameters);
        int getModelIdByName(string modelName);
    }
}
