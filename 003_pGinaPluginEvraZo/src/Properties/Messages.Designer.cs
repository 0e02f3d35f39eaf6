namespace pGina.Plugin.EvraZo.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Messages
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Messages()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("pGina.Plugin.EvraZo.Properties.Messages", typeof(Messages).Assembly);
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

        internal static string AccessDeniedErrorMessage
        {
            get
            {
                return ResourceManager.GetString("AccessDeniedErrorMessage", resourceCulture);
            }
        }

        internal static string DeviceUserBindingErrorMessage
        {
            get
            {
                return ResourceManager.GetString("DeviceUserBindingErrorMessage", resourceCulture);
            }
        }

        internal static string IdentityServiceErrorMessage
        {
            get
            {
                return ResourceManager.GetString("IdentityServiceErrorMessage", resourceCulture);
            }
        }

        internal static string InvalidCredentials
        {
            get
            {
                return ResourceManager.GetString("InvalidCredentials", resourceCulture);
            }
        }
    }
}
