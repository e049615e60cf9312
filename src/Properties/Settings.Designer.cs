namespace MDXStudio.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e)
        {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e)
        {
        }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Connection_Options {
            get {
                return ((string)(this["Connection_Options"]));
            }
            set {
                this["Connection_Options"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("local")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Connection_Server {
            get {
                return ((string)(this["Connection_Server"]));
            }
            set {
                this["Connection_Server"] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool Metadata_ShowDimensionCubes {
            get {
                return ((bool)(this["Metadata_ShowDimensionCubes"]));
            }
            set {
                this["Metadata_ShowDimensionCubes"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.UserScopedSetting()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool Metadata_ShowHiddenObjects {
            get {
                return ((bool)(this["Metadata_ShowHiddenObjects"]));
            }
            set {
                this["Metadata_ShowHiddenObjects"] = value;
            }
        }
    }
}
