namespace QualeVex.Core.Windows.Properties {
    
    
    /// <summary>
    /// The licence server's and the product's QLM data, each stored encrypted for CreateCipher(42).
    /// The values come from the installed product's configuration and are not part of this code;
    /// without them every setting reads empty.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string QlmSourceUrl {
            get {
                return ((string)(this["QlmSourceUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string QlmDefaultWebServiceUrl {
            get {
                return ((string)(this["QlmDefaultWebServiceUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string QlmCommunicationEncryptionString {
            get {
                return ((string)(this["QlmCommunicationEncryptionString"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string QlmProductId {
            get {
                return ((string)(this["QlmProductId"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string QlmProductName {
            get {
                return ((string)(this["QlmProductName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string QlmMajorVersion {
            get {
                return ((string)(this["QlmMajorVersion"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string QlmMinorVersion {
            get {
                return ((string)(this["QlmMinorVersion"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string QlmGuid {
            get {
                return ((string)(this["QlmGuid"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string QlmPublicKey {
            get {
                return ((string)(this["QlmPublicKey"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string QlmEncryptionKey {
            get {
                return ((string)(this["QlmEncryptionKey"]));
            }
        }
    }
}
