namespace QualeVex.AppData.Updater.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.4.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        public string AppDataPath {
            get => this._appDataPath ?? (this._appDataPath =
                      global::System.Environment.GetFolderPath(
                          global::System.Environment.SpecialFolder.ApplicationData
                      ));
        }
        
        public string UpdaterPath {
            get {
                return global::System.IO.Path.Combine(this.AppDataPath, "QualeVex", "Updater");
            }
        }
        
        public string UpdaterDownloadsPath {
            get {
                return global::System.IO.Path.Combine(this.UpdaterPath, "Downloads");
            }
        }
        
        public string UpdaterLog4NetConfigPath {
            get {
                return global::System.IO.Path.Combine(this.UpdaterPath, "log4net.config");
            }
        }

        private string _appDataPath;

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}
