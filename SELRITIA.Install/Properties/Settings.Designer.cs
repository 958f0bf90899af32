namespace Intel.SELRITIA.Install.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://support.example/go/dcc")]
        public string BurnInLink {
            get {
                return ((string)(this["BurnInLink"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://support.example/go/dcc")]
        public string PerfomanceLink {
            get {
                return ((string)(this["PerfomanceLink"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SurveyAvailableUrl {
            get {
                return ((string)(this["SurveyAvailableUrl"]));
            }
            set {
                this["SurveyAvailableUrl"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double SurveyAvailableVersion {
            get {
                return ((double)(this["SurveyAvailableVersion"]));
            }
            set {
                this["SurveyAvailableVersion"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://downloads.example/15889/eng/SELRITIA_Survey_Config.xml")]
        public string SurveyConfigurationUrl {
            get {
                return ((string)(this["SurveyConfigurationUrl"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeSettings {
            get {
                return ((bool)(this["UpgradeSettings"]));
            }
            set {
                this["UpgradeSettings"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("BurnInTest\\bit.exe")]
        public string BurnInTestPath {
            get {
                return ((string)(this["BurnInTestPath"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("FeatureLog.xml")]
        public string FeatureUseLogFileName {
            get {
                return ((string)(this["FeatureUseLogFileName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("feedback@support.example")]
        public string FeedbackLink {
            get {
                return ((string)(this["FeedbackLink"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HKEY_LOCAL_MACHINE\\Software\\Intel\\SELRITIA\\Preferences")]
        public string FullPrefRegistryPath {
            get {
                return ((string)(this["FullPrefRegistryPath"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Intel(R) Desktop Control Center")]
        public string Global_ApplicationName {
            get {
                return ((string)(this["Global_ApplicationName"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DX48BT2")]
        public string Global_BoneTrail2ProductCode {
            get {
                return ((string)(this["Global_BoneTrail2ProductCode"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DX38BT")]
        public string Global_BoneTrailProductCode {
            get {
                return ((string)(this["Global_BoneTrailProductCode"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("XTUService")]
        public string Global_PerfTuneServiceName {
            get {
                return ((string)(this["Global_PerfTuneServiceName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DP45SG")]
        public string Global_SkybergProductCode {
            get {
                return ((string)(this["Global_SkybergProductCode"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Software\\\\Intel\\\\SELRITIA\\\\MRUList")]
        public string MRURegistryPath {
            get {
                return ((string)(this["MRURegistryPath"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PerformanceTest\\pt.exe")]
        public string PerformanceTestPath {
            get {
                return ((string)(this["PerformanceTestPath"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Global_IsBoneTrailSupported {
            get {
                return ((bool)(this["Global_IsBoneTrailSupported"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Global_IsSkybergSupported {
            get {
                return ((bool)(this["Global_IsSkybergSupported"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Global_IsSmackoverSupported {
            get {
                return ((bool)(this["Global_IsSmackoverSupported"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Global_IsReleaseCandidate {
            get {
                return ((bool)(this["Global_IsReleaseCandidate"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HKEY_LOCAL_MACHINE\\Software\\Intel\\SELRITIA")]
        public string FullRegistryPath {
            get {
                return ((string)(this["FullRegistryPath"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(".\\images\\brand.png")]
        public string Global_ApplicationBrandingImage {
            get {
                return ((string)(this["Global_ApplicationBrandingImage"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DX58SO")]
        public string Global_SmackoverProductCode {
            get {
                return ((string)(this["Global_SmackoverProductCode"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Global_IsKingsbergSupported {
            get {
                return ((bool)(this["Global_IsKingsbergSupported"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DP55KG")]
        public string Global_KingsbergProductCode {
            get {
                return ((string)(this["Global_KingsbergProductCode"]));
            }
            set {
                this["Global_KingsbergProductCode"] = value;
            }
        }
    }
}
