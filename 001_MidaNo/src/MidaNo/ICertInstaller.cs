/*
 * Stores a certificate package in a store location, optionally with a token store, and removes it
 * again.
 */
namespace MidaNo
{
    using System.Security.Cryptography.X509Certificates;

    public interface ICertInstaller
    {
        void Store(CertPackage certPackage, StoreLocation storeLocation, ITokenStore tokenStore = null);

        void Remove(StoreLocation storeLocation);
    }
}
