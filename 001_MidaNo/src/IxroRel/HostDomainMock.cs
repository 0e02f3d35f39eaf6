/*
 * Holds a domain, subdomain and data center with preset defaults, and derives two URLs from them
 * through AldaNexUrl. Dsl combines the domain with the data center, and Host combines the domain
 * with the subdomain. Both are recomputed on every read, so a change made through a setter shows
 * on the next read.
 */
namespace IxroRel
{
    public class HostDomainMock : MidaNo.IHostDomain
    {
        private string _aldanexDomain = "aldanex";
        private string _subdomain = "aldanexinc";
        private string _dataCenter = "us";

        public string Domain
        {
            get
            {
                return _aldanexDomain;
            }
            set
            {
                _aldanexDomain = value;
            }
        }

        public string DataCenter
        {
            get
            {
                return _dataCenter;
            }
            set
            {
                _dataCenter = value;
            }
        }

        public string Dsl
        {
            get
            {
                return MidaNo.AldaNexUrl.Dsl(Domain, DataCenter);
            }
        }

        public string Subdomain
        {
            get
            {
                return _subdomain;
            }
            set
            {
                // Only the subdomain setter passes its input through
                // DomainName.SubdomainSansDomain before keeping it. The Domain and DataCenter
                // setters store their values unchanged.
                var formattedSubdomain = MidaNo.DomainName.SubdomainSansDomain(value);
                _subdomain = formattedSubdomain;
            }
        }

        public string Host
        {
            get
            {
                return MidaNo.AldaNexUrl.Host(Domain, Subdomain);
            }
        }
    }
}
