using System.Data.OleDb;
using System.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Linq;
using System.IO;
using System.IO.Compression;
using SELVANO.Common;
using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Context for calling functions.
    /// </summary>
    public class QuaveFenContext : IContextManager
    {
        #region Context variables

        protected ILogger logger = null;
        protected IFileStore fileStore = null;
        protected SELVANO.SELVANOSuite.ExpressionLanguage.IExpressionEngine expressionEngine = null;
        protected IWebServicesClient webServiceClient = null;
        protected IModellingClient modellingClient = null;
        protected IMetricsClient metricsClient = null;
        protected IWebpageScreenshotService webpageScreenshotService = null;
        /// <summary>
        /// Only the services listed here are created by the constructor; getters for the rest
        /// throw, except getExpressionEngine, which returns null.
        /// </summary>
        protected ContextService[] enabledContextServices;

        /// <summary>
        /// Application settings of the context.
        /// </summary>
        protected Dictionary<string, string> contextSettings = new Dictionary<string, string>();

        #endregion

        #region Constants

        public const string WEB_SERVICE_ENDPOINT_NAME = "WSHttpBinding_IService";
        public const string ILLEGAL_CHARACTERS_IN_FILENAMES = "/\\?*:|\"<>";
        public const string DEFAULT_DATEFORMAT = "yyyy-MM-dd";
        public const string XML_DATEFORMAT = "yyyy-MM-ddTHH:mm:ss.fffzzz";
        public const string DEFAULT_IMAGE_FORMAT = "png";
        public const string ERROR_MESSAGE_HTML_PREFIX = "<!DOCTYPE html><html><head><title>Error occurred</title></head><h1>Error occurred</h1>";
        public const string ERROR_MESSAGE_HTML_SUFFIX = "</head></html>";

        /// <summary>
        /// Pairs of setting name and default value, read row by row by the constructor.
        /// </summary>
        public static readonly string[,] DEFAULT_PARAMETERS = new string[,]
        {
            {"wcfsecuritymode", "none"},
            {"qprauthenticationmode", "passedsession"},
            {"applicationexpressionfunctionsnamespace", ""},
            {"username", ""},
            {"password", ""},
            {"sessionid", ""},
            {"qprwebserviceaddress", ""}
        };

        #region SELVANO WebServicesExtensionsTools settings

        /// <summary>
        /// Root namespace for functions that can be called from within ExpressionLanguage language.
        /// </summary>
        public const string APPLICATION_EXPRESSION_FUNCTIONS_NAMESPACE_SETTING_NAME = "applicationexpressionfunctionsnamespace";

        /// <summary>
        /// List of disallowed functions in ExpressionLanguage language (comma separated list of function names).
        /// </summary>
        public const string DISALLOWED_FUNCTIONS_SETTING_NAME = "disallowedfunctions";

        /// <summary>
        /// Session id which is required when connecting to SELVANO WSE Web Services.
        /// </summary>
        public const string SESSIONID_SETTING_NAME = "sessionid";

        /// <summary>
        /// Base URL address of SELVANO WSE Web Services.
        /// </summary>
        public const string SELVANO_WEB_SERVICES_ADDRESS_SETTING_NAME = "qprwebserviceaddress";

        /// <summary>
        /// WCF security mode type (note that WCF type means Web Services with endpointconfiguration=default and typewcf=True).<br/>
        /// none: No security<br/>
        /// message: WCF message security<br/>
        /// transport: WCF transport security<br/>
        /// transportwithmessagecredential: WCF transport security but with message credentials<br/>
        /// notconfigured: No security
        /// </summary>
        public const string WCF_SECURITY_MODE_SETTING_NAME = "wcfsecuritymode";

        /// <summary>
        /// SELVANO user authentication mode type.<br/>
        /// windows: WCF windows security<br/>
        /// passedsession: Session ID passed from service calling parameters or from HTTP cookie with name "xsession"<br/>
        /// commonqprauthentication: Session ID authorization with a common SELVANO user account defined by username and password<br/>
        /// fixedcredentials: Same as SELVANO_AUTHENTICATION_COMMON, provided for backwards compatibility
        /// </summary>
        public const string SELVANO_AUTHENTICATION_MODE_SETTING_NAME = "qprauthenticationmode";

        /// <summary>
        /// SELVANO user account name for authentication mode type "commonqprauthentication".
        /// </summary>
        public const string USERNAME_SETTING_NAME = "username";

        /// <summary>
        /// Password for authentication mode type "commonqprauthentication".
        /// </summary>
        public const string PASSWORD_SETTING_NAME = "password";

        /// <summary>
        /// Parameter name for Session ID which is required always.
        /// </summary>
        public const string SESSIONID_PARAMETER_NAME = "xsession";

        /// <summary>
        /// Parameter name for name of a cookie which will be set with value "true".
        /// This is used in screenshot service so that that the test screenshot can signal that the original screenshot HTTP request should be resent.
        /// </summary>
        public const string REQUEST_READY_COOKIE_VALUE_PARAMETER = "readycookie";

        /// <summary>
        /// Default cookie name of a cookie which will be set with value "true".
        /// This is used in screenshot service so that that the test screenshot can signal that the original screenshot HTTP request should be resent.
        /// </summary>
        public const string REQUEST_READY_COOKIE_NAME = "WSERequestReady";

        #endregion

        #endregion

        /// <summary>
        /// Validates the security and sign-in settings, then creates only the requested services.
        /// Any invalid or missing setting throws, and no service is created after that point.
        /// </summary>
        public QuaveFenContext(Dictionary<string, string> applicationParameters, ContextService[] enabledContextServices)
        {
            contextSettings = applicationParameters;
            this.enabledContextServices = enabledContextServices;

            // Use default values if settings are not set explicitly
            for (int i = 0; i < DEFAULT_PARAMETERS.Length / 2; i++)
            {
                // Only settings that are absent are filled in; an explicit empty value is kept as
                // it is.
                if (!contextSettings.ContainsKey(DEFAULT_PARAMETERS[i, 0]))
                {
                    contextSettings.Add(DEFAULT_PARAMETERS[i, 0], DEFAULT_PARAMETERS[i, 1]);
                }
            }

            // Get authentication settings which are in both WebServices and ModellingClient only contexts
            if (!(new string[] { WCFSecurityMode.none.ToString(), WCFSecurityMode.message.ToString(), WCFSecurityMode.transport.ToString(), WCFSecurityMode.transportwithmessagecredential.ToString(), WCFSecurityMode.notconfigured.ToString() }).Contains(getMandatoryApplicationSetting(WCF_SECURITY_MODE_SETTING_NAME).ToLower()))
            {
                throw new Exception(string.Format("wcfsecuritymode is not configured properly. It must be one of following: {0}, {1}, {2}, {3}, {4}. Found value is \"{5}\".", WCFSecurityMode.none.ToString(), WCFSecurityMode.message.ToString(), WCFSecurityMode.transport.ToString(), WCFSecurityMode.transportwithmessagecredential.ToString(), WCFSecurityMode.notconfigured.ToString(), getMandatoryApplicationSetting(WCF_SECURITY_MODE_SETTING_NAME)));
            }
            WCFSecurityMode wcfSecurityMode = (WCFSecurityMode)Enum.Parse(typeof(WCFSecurityMode), getMandatoryApplicationSetting(WCF_SECURITY_MODE_SETTING_NAME), true);

            // "fixedcredentials" is accepted alongside "commonqprauthentication"; both are passed
            // on unchanged to the web service client.
            if (!(new string[] { SELVANOAuthenticationMode.windows.ToString(), SELVANOAuthenticationMode.passedsession.ToString(), SELVANOAuthenticationMode.commonqprauthentication.ToString(), SELVANOAuthenticationMode.fixedcredentials.ToString() }).Contains(getMandatoryApplicationSetting(SELVANO_AUTHENTICATION_MODE_SETTING_NAME).ToLower()))
            {
                throw new Exception(string.Format("qprauthenticationmode is not configured properly. It must be one of following: {0}, {1}, {2}, {3}. Found value is \"{4}\".", SELVANOAuthenticationMode.windows.ToString(), SELVANOAuthenticationMode.passedsession.ToString(), SELVANOAuthenticationMode.commonqprauthentication.ToString(), SELVANOAuthenticationMode.fixedcredentials.ToString(), getMandatoryApplicationSetting(SELVANO_AUTHENTICATION_MODE_SETTING_NAME)));
            }
            SELVANOAuthenticationMode selvanoAuthenticationMode = (SELVANOAuthenticationMode)Enum.Parse(typeof(SELVANOAuthenticationMode), getMandatoryApplicationSetting(SELVANO_AUTHENTICATION_MODE_SETTING_NAME), true);
            if (selvanoAuthenticationMode == SELVANOAuthenticationMode.windows)
            {
                // Windows sign-in is rejected with "none" or "transport" security. "notconfigured"
                // and "transportwithmessagecredential" still pass this check, although the message
                // names only "message".
                if (wcfSecurityMode == WCFSecurityMode.none || wcfSecurityMode == WCFSecurityMode.transport)
                {
                    throw new Exception(string.Format("When qprauthenticationmode is \"{0}\", wcfsecuritymode must be \"{1}\".", SELVANOAuthenticationMode.windows.ToString(), WCFSecurityMode.message.ToString()));
                }
            }

            // Get SELVANO Web Service settings
            string selvanoWebServiceAddress = getMandatoryApplicationSetting(SELVANO_WEB_SERVICES_ADDRESS_SETTING_NAME);
            if (enabledContextServices.Contains(ContextService.WebServices))
            {
                string sessionId = getMandatoryApplicationSetting(SESSIONID_SETTING_NAME); ;
                // A return of zero means every character was accepted; any other value is the
                // first character that was rejected.
                char invalidCharacter = QPRWSECommonFunctions.validateSessionId(sessionId);
                if (invalidCharacter != 0)
                {
                    throw new Exception("Session id \"" + sessionId + "\" is not valid as character \"" + invalidCharacter + "\" is not allowed");
                }
                // An address ending in "/wshttp" (with or without a trailing slash, any case)
                // selects the WSHttp client; every other address, including an empty one, selects
                // the WebHttp client.
                if (selvanoWebServiceAddress != null &&
                    (selvanoWebServiceAddress.ToLower().EndsWith("/wshttp") || selvanoWebServiceAddress.ToLower().EndsWith("/wshttp/")))
                {
                    // The client receives this context before construction has finished, so
                    // anything it reads from the context must already be set.
                    webServiceClient = new WebServicesWshttpClient(this, wcfSecurityMode, selvanoAuthenticationMode, sessionId, getMandatoryApplicationSetting(SELVANO_WEB_SERVICES_ADDRESS_SETTING_NAME), getMandatoryApplicationSetting(USERNAME_SETTING_NAME), getMandatoryApplicationSetting(PASSWORD_SETTING_NAME), WEB_SERVICE_ENDPOINT_NAME);
                }
                else
                {
                    webServiceClient = new WebServicesWebhttpClient(this, wcfSecurityMode, selvanoAuthenticationMode, sessionId, getMandatoryApplicationSetting(SELVANO_WEB_SERVICES_ADDRESS_SETTING_NAME), getMandatoryApplicationSetting(USERNAME_SETTING_NAME), getMandatoryApplicationSetting(PASSWORD_SETTING_NAME), WEB_SERVICE_ENDPOINT_NAME);
                }
            }

            // Get modeling API client and metrics client settings
            if (enabledContextServices.Contains(ContextService.ModelingClient))
            {
                modellingClient = new ModellingClient(this);
            }
            if (enabledContextServices.Contains(ContextService.MetricsClient))
            {
                metricsClient = new MetricsClient(this);
            }

            // Get expression language settings
            if (enabledContextServices.Contains(ContextService.ExpressionEngine))
            {
                expressionEngine = new SELVANO.SELVANOSuite.ExpressionLanguage.ExpressionEngine(this,
                    getMandatoryApplicationSetting(APPLICATION_EXPRESSION_FUNCTIONS_NAMESPACE_SETTING_NAME),
                    getOptionalApplicationSetting(DISALLOWED_FUNCTIONS_SETTING_NAME, "").Split(new char[] { ',' }).Select(f => f.Trim()).ToArray());
            }

            // Create logger; the expression engine writes to it on every call
            if (enabledContextServices.Contains(ContextService.Logger) || enabledContextServices.Contains(ContextService.ExpressionEngine))
            {
                // The logger is created after the other clients, so they find no logger if they
                // request one while being constructed.
                logger = new MemoryLogger(this);
            }

            // Create webpage screenshot service
            if (enabledContextServices.Contains(ContextService.WebpageScreenshotService))
            {
                webpageScreenshotService = new WebpageScreenshotService(this);
            }
        }

        #region Services

        /// <summary>
        /// Replaces any logger built by the constructor without disposing it; Dispose later closes
        /// only the logger set here.
        /// </summary>
        public void setLogger(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Get a reference to the logger.
        /// </summary>
        /// <returns>Logger</returns>
        public ILogger getLogger()
        {
            if (logger == null)
            {
                throw new Exception("Logger service is not available for this context.");
            }

            return logger;
        }

        /// <summary>
        /// Get a reference to the file store.
        /// </summary>
        /// <returns>File store</returns>
        public IFileStore getFileStore()
        {
            // No code in this class assigns the file store, so this getter always throws here.
            if (fileStore == null)
            {
                throw new Exception("File stores service is not available for this context.");
            }

            return fileStore;
        }

        /// <summary>
        /// Get a reference to the SELVANO Web Services Client.
        /// </summary>
        /// <returns>SELVANO Web Services Client</returns>
        public IWebServicesClient getWebServicesClient()
        {
            if (webServiceClient == null)
            {
                throw new Exception("Web Services service is not available for this context.");
            }

            return webServiceClient;
        }

        /// <summary>
        /// Get a reference to the SELVANO Expression Engine.
        /// </summary>
        /// <returns>SELVANO Expression Engine</returns>
        public SELVANO.SELVANOSuite.ExpressionLanguage.IExpressionEngine getExpressionEngine()
        {
            // Unlike the other getters, this returns null instead of throwing when the engine was
            // not enabled.
            return expressionEngine;
        }

        /// <summary>
        /// Get a reference to the SELVANO Modelling Client.
        /// </summary>
        /// <returns>SELVANO Modelling Client</returns>
        public IModellingClient getModellingClient()
        {
            if (modellingClient == null)
            {
                throw new Exception("Modeling Client service is not available for this context.");
            }

            return modellingClient;
        }

        /// <summary>
        /// Get a reference to the metrics client.
        /// </summary>
        /// <returns>Metrics client</returns>
        public IMetricsClient getMetricsClient()
        {
            if (metricsClient == null)
            {
                throw new Exception("Metrics Client service is not available for this context.");
            }

            return metricsClient;
        }

        /// <summary>
        /// Get a reference to the webpage screenshot service.
        /// </summary>
        /// <returns>Webpage screenshot service</returns>
        public IWebpageScreenshotService getWebpageScreenshotService()
        {
            if (webpageScreenshotService == null)
            {
                throw new Exception("Webpage screenshot service is not available for this context.");
            }

            return webpageScreenshotService;
        }

        #endregion

        #region Settings

        /// <summary>
        /// Get application not empty setting.
        /// </summary>
        /// <param name="settingName">Setting name</param>
        /// <returns>Setting value</returns>
        public string getMandatoryNotEmptyApplicationSetting(string settingName)
        {
            string setting = getMandatoryApplicationSetting(settingName);

            // Null or "" counts as empty; a value of only spaces is accepted.
            if (string.IsNullOrEmpty(setting))
            {
                throw new Exception("Setting \"" + settingName + "\" is empty although it must contain a value.");
            }

            return setting;
        }

        /// <summary>
        /// Get application setting.
        /// </summary>
        /// <param name="settingName">Setting name</param>
        /// <param name="errorMessage">If setting is not found, include this error message in the thrown exception.</param>
        /// <returns>Setting value</returns>
        public string getMandatoryApplicationSetting(string settingName, string errorMessage = "")
        {
            if (!contextSettings.ContainsKey(settingName))
            {
                // Being present is enough; a stored null or empty value is returned without error.
                throw new Exception("Application setting \"" + settingName + "\" is not found. " + (errorMessage == "" ? "This is probably an error in the application configuration." : errorMessage));
            }
            return contextSettings[settingName];
        }

        /// <summary>
        /// Get application setting.
        /// </summary>
        /// <param name="settingName">Setting name</param>
        /// <param name="defaultValue">If the setting is not found, return this value instead and don't throw any exception.</param>
        /// <returns>Setting value (defaultValue if setting is not found from contextSettings)</returns>
        public string getOptionalApplicationSetting(string settingName, string defaultValue = null)
        {
            if (contextSettings.ContainsKey(settingName))
            {
                return contextSettings[settingName];
            }

            return defaultValue;
        }

        /// <summary>
        /// Sets a global application setting which is available using getApplicationSetting for rest of the call only.
        /// </summary>
        /// <param name="name">Setting name</param>
        /// <param name="value">Setting value</param>
        public void setApplicationSetting(string name, string value)
        {
            contextSettings[name] = value;
        }

        /// <summary>
        /// Clones the SELVANO application settings.
        /// </summary>
        /// <returns>SELVANO application settings</returns>
        public Dictionary<string, string> getApplicationSettings()
        {
            // Returns a shallow copy, so callers can change the copy without affecting the
            // context.
            Dictionary<string, string> clone = new Dictionary<string, string>();

            foreach (string key in contextSettings.Keys)
            {
                clone.Add(key, contextSettings[key]);
            }

            return clone;
        }

        #endregion

        /// <summary>
        /// Each service is disposed at most once per call; calling Dispose again disposes them
        /// again, because the fields are not cleared.
        /// </summary>
        public void Dispose()
        {
            if (webServiceClient != null) webServiceClient.Dispose();
            if (modellingClient != null) modellingClient.Dispose();
            if (metricsClient != null) metricsClient.Dispose();
            if (logger != null) logger.Dispose();
            if (webpageScreenshotService != null) webpageScreenshotService.Dispose();
        }
    }
}
