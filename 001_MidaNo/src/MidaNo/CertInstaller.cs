/*
 * Installs and removes certificates by delegating to a new CertStore, built from the injected
 * chain description on each call.
 */
using System.Security.Cryptography.X509Certificates;

namespace MidaNo
{
    public class CertInstaller : ICertInstaller
    {
        private ICertChain _certChain;

        public CertInstaller(ICertChain certChain)
        {
            _certChain = certChain;
        }

        public void Store(CertPackage certPackage, StoreLocation storeLocation, ITokenStore tokenStore)
        {
            CertStore certStore = new CertStore(_certChain);

            certStore.Store(certPackage, storeLocation);

            // The token store is saved only after the certificate store call returns, so an
            // exception from CertStore leaves the token unsaved. A null token store skips this
            // step.
            if (tokenStore != null)
            {
                tokenStore.Store();
            }
        }

        public void Remove(StoreLocation storeLocation)
        {
            CertStore certStore = new CertStore(_certChain);

            certStore.Remove(storeLocation);
        }
    }
}
