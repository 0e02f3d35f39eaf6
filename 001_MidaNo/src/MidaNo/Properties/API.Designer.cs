namespace MidaNo.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class API
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal API()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("MidaNo.Properties.API", typeof(API).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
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

        public static string AuthenticateDesktop_v3
        {
            get
            {
                return ResourceManager.GetString("AuthenticateDesktop_v3", resourceCulture);
            }
        }

        public static string Certificate_v1
        {
            get
            {
                return ResourceManager.GetString("Certificate_v1", resourceCulture);
            }
        }

        public static string Certificate_v4
        {
            get
            {
                return ResourceManager.GetString("Certificate_v4", resourceCulture);
            }
        }

        public static string DataCenter_v1
        {
            get
            {
                return ResourceManager.GetString("DataCenter_v1", resourceCulture);
            }
        }

        public static string DeviceQuickRegister_v1
        {
            get
            {
                return ResourceManager.GetString("DeviceQuickRegister_v1", resourceCulture);
            }
        }

        public static string DeviceRegister_v1
        {
            get
            {
                return ResourceManager.GetString("DeviceRegister_v1", resourceCulture);
            }
        }

        public static string DomainAvailable_v1
        {
            get
            {
                return ResourceManager.GetString("DomainAvailable_v1", resourceCulture);
            }
        }

        public static string Enroll_v4
        {
            get
            {
                return ResourceManager.GetString("Enroll_v4", resourceCulture);
            }
        }

        public static string InstallToken_v2
        {
            get
            {
                return ResourceManager.GetString("InstallToken_v2", resourceCulture);
            }
        }

        public static string PasswordExpiryStatus_v3
        {
            get
            {
                return ResourceManager.GetString("PasswordExpiryStatus_v3", resourceCulture);
            }
        }

        public static string Revoke_v3
        {
            get
            {
                return ResourceManager.GetString("Revoke_v3", resourceCulture);
            }
        }

        public static string Scheme
        {
            get
            {
                return ResourceManager.GetString("Scheme", resourceCulture);
            }
        }

        public static string UpdateAvailable_v4
        {
            get
            {
                return ResourceManager.GetString("UpdateAvailable_v4", resourceCulture);
            }
        }

        public static string Wipe_v3
        {
            get
            {
                return ResourceManager.GetString("Wipe_v3", resourceCulture);
            }
        }
    }
}
