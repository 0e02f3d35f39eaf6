/*
 * Internal key names for reading and writing domain, subdomain and data center values.
 */
namespace MidaNo
{
    internal static class HostDomainKey
    {
        public const string Domain = "Domain";
        public const string Subdomain = "Subdomain";
        public const string DataCenter = "DataCenter";
    }
}
