/*
 * Describes the running install as JSON sent with an update check; JsonProperty maps each property
 * to a snake_case key. PackageManager fills the settable fields from device info, the host domain
 * and the executing assembly's version.
 */
namespace MidaNo.Device.Package
{
    using Newtonsoft.Json;

    /// <summary>
    /// Class for sending information about an installed package to determine if a new update is available
    /// </summary>
    public sealed class InstalledPackage
    {
        /// <summary>
        /// Subdomain that the client is part of
        /// </summary>
        [JsonProperty(PropertyName = "subdomain")]
        public string Subdomain { get; set; }

        /// <summary>
        /// Unique device identifier
        /// </summary>
        [JsonProperty(PropertyName = "device_id")]
        public string DeviceId { get; set; }

        /// <summary>
        /// Platform the package is installed on
        /// </summary>
        [JsonProperty(PropertyName = "platform")]
        public string Platform { get; set; }

        /// <summary>
        /// System Name
        /// </summary>
        [JsonProperty(PropertyName = "os_name")]
        public string SystemName
        {
            // Has no setter, so every serialized instance reports the same os_name value and
            // deserialization cannot change it.
            get
            {
                return "windows";
            }
        }

        /// <summary>
        /// System Version
        /// </summary>
        [JsonProperty(PropertyName = "os_version")]
        public string SystemVersion { get; set; }

        /// <summary>
        /// Product Type
        /// </summary>
        [JsonProperty(PropertyName = "product_type")]
        public string ProductType { get; set; }

        /// <summary>
        /// Version of the application
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }
    }
}
