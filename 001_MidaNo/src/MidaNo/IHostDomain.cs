/*
 * Domain, data center and subdomain can be set; Dsl and Host are read-only.
 */
namespace MidaNo
{
    public interface IHostDomain
    {
        string Domain { get; set; }

        string DataCenter { get; set; }

        string Dsl { get; }

        string Subdomain { get; set; }

        string Host { get; }
    }
}
