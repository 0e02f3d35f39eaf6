/*
 * Stores and removes a certificate package by store location, checks that the user certificate
 * exists and verifies it, and exposes its expiry date and days.
 */
namespace MidaNo
{
    using System.Security.Cryptography.X509Certificates;

    public interface ICertStore
    {
        void Store(CertPackage cert, StoreLocation storeAccess);

        void Remove(StoreLocation storeLocation);

        bool UserCertExists();

        string ExpirationDate { get; }

        int ExpirationDays { get; }

        bool Verify();
    }
}
