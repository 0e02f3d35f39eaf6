/*
 * Gets a certificate through a supplied generator, installs, checks and removes it, and reports
 * its expiry as a date string and a day count; a token store can also be assigned.
 */
namespace MidaNo
{
    using System.Security.Cryptography.X509Certificates;

    public interface ICertManager
    {
        CertPackage AcquireCert(ICertGenerator certGenerator);

        void AssignTokenStore(ITokenStore tokenStore);

        void InstallCert(CertPackage certPackage, StoreLocation storeLocation);

        bool CertValid();

        void RemoveCert(StoreLocation storeLocation);

        string CertExpirationDate { get; }

        int CertExpirationDays { get; }
    }
}
