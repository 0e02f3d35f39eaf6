/*
 * Has the same shape as HostDomainMock but a different default subdomain. Domain, subdomain and
 * data center are kept in fields, and Dsl and Host are rebuilt from them through AldaNexUrl on
 * each read.
 */
namespace IxroRel
{
    public class HostDomainMock2 : MidaNo.IHostDomain
    {
        private string _aldanexDomain = "aldanex";
        private string _subdomain = "developer-hotline-dev";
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
                // Only this setter normalizes its input, through DomainName.SubdomainSansDomain;
                // domain and data center are stored as given. Because Host reads Subdomain, a
                // change here shows on the next Host read.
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
