namespace QualeVex.AppData.WordAddIn.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.4.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase, QualeVex.Core.Service.ILog4NetConfigLocator {
        string _appDataPath;
        System.Uri _appDataUri;

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));


        public Settings() {
        }

        public string AppDataPath => _appDataPath ?? (_appDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));

        public System.Uri AppDataUri => _appDataUri ?? (_appDataUri = new Uri(AppDataPath + System.IO.Path.DirectorySeparatorChar));

        public string Log4NetConfigPath
        {
            get
            {
                var log4NetConfigUri = new Uri(Default.Log4NetConfigUri, UriKind.RelativeOrAbsolute);
                var configFileUri = new Uri(AppDataUri, log4NetConfigUri);
                return configFileUri.LocalPath;
            }
        }

        private void PropertyChangedEventHandler(object sender, global::System.ComponentModel.PropertyChangedEventArgs e) {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsLoadedEventHandler(object sender, global::System.Configuration.SettingsLoadedEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("QualeVex/WordAddIn/log4net.config")]
        public string Log4NetConfigUri {
            get {
                return ((string)(this["Log4NetConfigUri"]));
            }
        }
    }
}
