namespace IntegralScan.Properties {
    using System.Reflection;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager _resourceMan;
        private static global::System.Globalization.CultureInfo _resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("IntegralScan.Properties.Resources", typeof(Resources).Assembly);
                    _resourceMan = temp;
                }
                return _resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            set {
                _resourceCulture = value;
            }
        }

        public static string ButtonCancel {
            get {
                return ResourceManager.GetString("ButtonCancel", _resourceCulture);
            }
        }

        public static string ButtonOk {
            get {
                return ResourceManager.GetString("ButtonOk", _resourceCulture);
            }
        }

        public static string ErrorNoContentTitle {
            get {
                return ResourceManager.GetString("ErrorNoContentTitle", _resourceCulture);
            }
        }

        public static string ErrorPermissionTitle {
            get {
                return ResourceManager.GetString("ErrorPermissionTitle", _resourceCulture);
            }
        }

        public static string InfoTextHeader {
            get {
                return ResourceManager.GetString("InfoTextHeader", _resourceCulture);
            }
        }

        public static string InfoTextIntegral {
            get {
                return ResourceManager.GetString("InfoTextIntegral", _resourceCulture);
            }
        }

        public static string InfoTextZenrivik {
            get {
                return ResourceManager.GetString("InfoTextZenrivik", _resourceCulture);
            }
        }

        public static string MenuInfo {
            get {
                return ResourceManager.GetString("MenuInfo", _resourceCulture);
            }
        }

        public static string MenuMain {
            get {
                return ResourceManager.GetString("MenuMain", _resourceCulture);
            }
        }

        public static string MenuProducts {
            get {
                return ResourceManager.GetString("MenuProducts", _resourceCulture);
            }
        }

        public static string MenuProjects {
            get {
                return ResourceManager.GetString("MenuProjects", _resourceCulture);
            }
        }

        public static string MenuSave {
            get {
                return ResourceManager.GetString("MenuSave", _resourceCulture);
            }
        }

        public static string MenuSettings {
            get {
                return ResourceManager.GetString("MenuSettings", _resourceCulture);
            }
        }

        public static string MenuStart {
            get {
                return ResourceManager.GetString("MenuStart", _resourceCulture);
            }
        }

        public static string SettingsSaveLoginData {
            get {
                return ResourceManager.GetString("SettingsSaveLoginData", _resourceCulture);
            }
        }

        public static string SettingsSaveUserName {
            get {
                return ResourceManager.GetString("SettingsSaveUserName", _resourceCulture);
            }
        }

        public static string SettingsThemeMode {
            get {
                return ResourceManager.GetString("SettingsThemeMode", _resourceCulture);
            }
        }

        public static string SettingsTitleSaveLoginData {
            get {
                return ResourceManager.GetString("SettingsTitleSaveLoginData", _resourceCulture);
            }
        }

        public static string SettingsTitleSaveUserName {
            get {
                return ResourceManager.GetString("SettingsTitleSaveUserName", _resourceCulture);
            }
        }

        public static string SettingsTitleThemeMode {
            get {
                return ResourceManager.GetString("SettingsTitleThemeMode", _resourceCulture);
            }
        }

        public static string SettingsTitleUseOffline {
            get {
                return ResourceManager.GetString("SettingsTitleUseOffline", _resourceCulture);
            }
        }

        public static string SettingsUseOffline {
            get {
                return ResourceManager.GetString("SettingsUseOffline", _resourceCulture);
            }
        }

        public static string WarningTitle {
            get {
                return ResourceManager.GetString("WarningTitle", _resourceCulture);
            }
        }
    }
}
