/*
 * Maps one JSON entry of the certificate chain to a typed object. Names come from the JsonProperty
 * attributes, and store name and location are read as enum member names through
 * StringEnumConverter. The two flags say whether the certificate should be replaced and installed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Security.Cryptography.X509Certificates;

namespace MidaNo
{
    public class CertType
    {
        /// <summary>
        /// Entries without Replace or Install stay false, and a missing CertName reads as empty
        /// rather than null.
        /// </summary>
        public CertType()
        {
            CertName = string.Empty;
            Replace = false;
            Install = false;
        }
        [JsonProperty(PropertyName = "CertName")]
        public string CertName { get; set; }

        [JsonProperty(PropertyName = "StoreName")]
        [JsonConverter(typeof(StringEnumConverter))]
        public StoreName CertStoreName { get; set; }

        [JsonProperty(PropertyName = "StoreLocation")]
        [JsonConverter(typeof(StringEnumConverter))]
        public StoreLocation CertStoreLocation { get; set; }

        [JsonProperty(PropertyName = "Replace")]
        public bool Replace { get; set; }

        [JsonProperty(PropertyName = "Install")]
        public bool Install { get; set; }

        /// <summary>
        /// Puts every field on one line, with the enum values written by name.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "CertType: CertName: {0}, StoreName: {1}, StoreLocation: {2}, Replace: {3}, Install: {4}",
                CertName, CertStoreName.ToString(), CertStoreLocation.ToString(), Replace, Install);
        }
    }
}
