namespace QualeVex.AppData.ExcelAddIn.Properties
{
    using QualeVex.Core.Service;
    using System;
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.4.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase, ILog4NetConfigLocator
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));

        private string _appDataPath;
        private Uri _appDataUri;

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("QualeVex/ExcelAddIn/log4net.config")]
        public string Log4NetConfigUri
        {
            get
            {
                return ((string)(this["Log4NetConfigUri"]));
            }
        }

        /// <inheritdoc />
        public string AppDataPath => _appDataPath ?? (_appDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));

        /// <inheritdoc />
        public Uri AppDataUri => _appDataUri ?? (_appDataUri = new Uri(AppDataPath + System.IO.Path.DirectorySeparatorChar));

        /// <inheritdoc />
        public string Log4NetConfigPath
        {
            get
            {
                // Interpret Log4NetConfigUri as a relative or absolute URI, and resolve it against the app data path
                var uri = new Uri(Default.Log4NetConfigUri, UriKind.RelativeOrAbsolute);
                return new Uri(AppDataUri, uri).LocalPath;
            }
        }
    }
}
