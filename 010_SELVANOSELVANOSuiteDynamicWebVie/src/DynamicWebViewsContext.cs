using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Linq;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using System.Collections.Generic;
using System;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{
    /// <summary>
    /// Class which contains context for one call to extension service. It is set to internal ServiceContext property on class
    /// ExtensionServices.
    /// It can contain for example database connection to help data caching between multiple calls during same call to
    /// extension web service.
    /// </summary>
    public class DynamicWebViewsContext : QuaveFenContext
    {

        // Namespace for defining expression language functions for specific solution instance
        // Function names in the namespace must be in lower case (because function names are anyway case insensitive)
        // But custom functions must be called using lower case letter in expression language
        public const string SOLUTION_SPECIFIC_CUSTOM_FUNCTIONS_NAMESPACE = "SELVANO.SELVANOSuite.DynamicWebViews.ExpressionEngineFunctions";

        // File suffix for template files
        public const string TEMPLATE_SUFFIX = "tpl";

        // Setting to overwrite the default templates folder defined in WebSerExt
        public const string TEMPLATES_PHYSICAL_PATH_SETTING = "dwvtemplatesphysicalpath";
        
        // Setting to disable template caching
        public const string TEMPLATE_CACHING_SETTING = "templatecaching";

        // Name of the file store to be used for reading template files
        public const string FILESTORE_NAME = "filestore";

        public TemplateFile currentTemplate;

        /// <summary>
        /// Throws when no file store is given. The settings dictionary passed in is changed in
        /// place before the base constructor runs.
        /// </summary>
        public DynamicWebViewsContext(Dictionary<string, string> applicationSettings, IFileStore fileStore)
            : base(appendApplicationSettings(applicationSettings), getEnabledContextServices())
        {
            if (fileStore == null)
            {
                throw new System.Exception("File store is not provided to DynamicWebViewsContext");
            } else
            {
                this.fileStore = fileStore;
            }
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before the instance exists. It
        /// writes into the caller's dictionary and returns that same object, so the caller also
        /// sees the added key.
        /// </summary>
        private static Dictionary<string, string> appendApplicationSettings (Dictionary<string, string> applicationSettings)
        {
            // Overwrites any value the caller put under this key, so the custom function namespace
            // cannot be changed through application settings.
            applicationSettings["applicationexpressionfunctionsnamespace"] = SOLUTION_SPECIFIC_CUSTOM_FUNCTIONS_NAMESPACE;
            return applicationSettings;
        }

        /// <summary>
        /// Only these four services are enabled for this context. Any other context service stays
        /// unavailable to tags.
        /// </summary>
        private static ContextService[] getEnabledContextServices()
        {
            return (new List<ContextService>() { ContextService.WebServices, ContextService.ExpressionEngine, ContextService.Logger, ContextService.FileStore }).ToArray();
        }
    }
}
