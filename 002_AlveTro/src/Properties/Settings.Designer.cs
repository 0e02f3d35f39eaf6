namespace AlveTro.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double TrayAppHeight
        {
            get
            {
                return ((double)(this["TrayAppHeight"]));
            }
            set
            {
                this["TrayAppHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("400")]
        public double TrayAppWidth
        {
            get
            {
                return ((double)(this["TrayAppWidth"]));
            }
            set
            {
                this["TrayAppWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DetailedLogging
        {
            get
            {
                return ((bool)(this["DetailedLogging"]));
            }
            set
            {
                this["DetailedLogging"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DownloadedUpdateVersion
        {
            get
            {
                return ((string)(this["DownloadedUpdateVersion"]));
            }
            set
            {
                this["DownloadedUpdateVersion"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DownloadedUpdateUrl
        {
            get
            {
                return ((string)(this["DownloadedUpdateUrl"]));
            }
            set
            {
                this["DownloadedUpdateUrl"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DownloadedUpdateFileName
        {
            get
            {
                return ((string)(this["DownloadedUpdateFileName"]));
            }
            set
            {
                this["DownloadedUpdateFileName"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DownloadedUpdateHash
        {
            get
            {
                return ((string)(this["DownloadedUpdateHash"]));
            }
            set
            {
                this["DownloadedUpdateHash"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UpdateNextNotification
        {
            get
            {
                return ((string)(this["UpdateNextNotification"]));
            }
            set
            {
                this["UpdateNextNotification"] = value;
            }
        }
    }
}
