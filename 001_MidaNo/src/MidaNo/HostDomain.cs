/*
 * Keeps the service's domain, data center and subdomain as machine-wide registry values and
 * derives the service and web host names from them. Every getter reads the registry again, so Dsl
 * and Host reflect the latest write from any process. HostDomainUrl turns Host plus a page path
 * into a full URL through ServiceRequestBase.CreateEndpointUriString.
 */
using Microsoft.Win32;

namespace MidaNo
{
    /// <summary>
    /// The service names of this installation, kept in HKLM\SOFTWARE\AldaNex.
    /// </summary>
    public class HostDomain : IHostDomain
    {
        private const string KeyPath = @"SOFTWARE\AldaNex";

        public string Domain
        {
            get { return Read(HostDomainKey.Domain, "aldanex"); }
            set { Write(HostDomainKey.Domain, value); }
        }

        public string DataCenter
        {
            get { return Read(HostDomainKey.DataCenter, "us"); }
            set { Write(HostDomainKey.DataCenter, value); }
        }

        public string Subdomain
        {
            get { return Read(HostDomainKey.Subdomain, ""); }
            // Stored after DomainName.SubdomainSansDomain; a null value is written as an empty
            // string, which Read then reports as absent.
            set { Write(HostDomainKey.Subdomain, DomainName.SubdomainSansDomain(value)); }
        }

        public string Dsl
        {
            get { return AldaNexUrl.Dsl(Domain, DataCenter); }
        }

        public string Host
        {
            get { return AldaNexUrl.Host(Domain, Subdomain); }
        }

        /// <summary>
        /// A value of HKLM\SOFTWARE\AldaNex, or absent where it is missing or empty.
        /// </summary>
        internal static string Read(string name, string absent)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(KeyPath))
            {
                var value = key?.GetValue(name) as string;
                // A missing key, a non-string value and an empty string all give absent; for
                // example, with no DataCenter value the property reads as us.
                return string.IsNullOrEmpty(value) ? absent : value;
            }
        }

        private static void Write(string name, string value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value ?? "");
            }
        }
    }

    public class HostDomainUrl
    {
        private readonly IHostDomain _hostDomain = new HostDomain();

        public string Portal { get { return Url(""); } }

        public string Login { get { return Url("login"); } }

        public string ChangePassword { get { return Url("password/change"); } }

        public string Support { get { return Url("support"); } }

        private string Url(string path)
        {
            return ServiceRequestBase.CreateEndpointUriString(_hostDomain.Host, path);
        }
    }
}
