namespace AlveTro.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Labels
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Labels()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("AlveTro.Properties.Labels", typeof(Labels).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string LogFilesMenuItem
        {
            get
            {
                return ResourceManager.GetString("LogFilesMenuItem", resourceCulture);
            }
        }

        internal static string DetailedLoggingMenuItem
        {
            get
            {
                return ResourceManager.GetString("DetailedLoggingMenuItem", resourceCulture);
            }
        }

        internal static string TrayAppLogFileName
        {
            get
            {
                return ResourceManager.GetString("TrayAppLogFileName", resourceCulture);
            }
        }

        internal static string AldaNexProductName
        {
            get
            {
                return ResourceManager.GetString("AldaNexProductName", resourceCulture);
            }
        }

        internal static string CompanyName
        {
            get
            {
                return ResourceManager.GetString("CompanyName", resourceCulture);
            }
        }

        internal static string UpdateAvailable
        {
            get
            {
                return ResourceManager.GetString("UpdateAvailable", resourceCulture);
            }
        }

        internal static string UpdateAvailableMessage
        {
            get
            {
                return ResourceManager.GetString("UpdateAvailableMessage", resourceCulture);
            }
        }

        internal static string TrayTextLoggedIn
        {
            get
            {
                return ResourceManager.GetString("TrayTextLoggedIn", resourceCulture);
            }
        }

        internal static string TrayTextLoggedOut
        {
            get
            {
                return ResourceManager.GetString("TrayTextLoggedOut", resourceCulture);
            }
        }

        internal static string TrayTextUpdateAvailable
        {
            get
            {
                return ResourceManager.GetString("TrayTextUpdateAvailable", resourceCulture);
            }
        }

        internal static string PasswordExpired
        {
            get
            {
                return ResourceManager.GetString("PasswordExpired", resourceCulture);
            }
        }

        internal static string PasswordExpiresToday
        {
            get
            {
                return ResourceManager.GetString("PasswordExpiresToday", resourceCulture);
            }
        }

        internal static string PasswordExpiresTomorrow
        {
            get
            {
                return ResourceManager.GetString("PasswordExpiresTomorrow", resourceCulture);
            }
        }

        internal static string PasswordExpiresInDays
        {
            get
            {
                return ResourceManager.GetString("PasswordExpiresInDays", resourceCulture);
            }
        }
    }
}
