/*
 * Wraps certificate acquisition, installation, removal and expiry queries behind one object that
 * delegates to a certificate chain, a store reader and an installer. The constructors differ only
 * in which dependency comes from outside, and any store or installer built here gets the same
 * chain instance. A token store can be attached with AssignTokenStore and is passed to the
 * installer on each install. Until it is assigned, null is passed. The expiry queries log
 * exceptions and return an empty string or -1 instead of throwing.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace MidaNo
{
    public class CertManager : ICertManager
    {
        private ICertStore _certStore;
        private ICertInstaller _certInstaller;
        private ITokenStore _tokenStore;
        private ICertChain _certChain;

        public CertManager()
        {
            _certChain = new CertChain();
            _certStore = new CertStore(_certChain);
            _certInstaller = new CertInstaller(_certChain);
        }

        public CertManager(ICertInstaller certInstaller)
        {
            _certInstaller = certInstaller;
            _certChain = new CertChain();
            _certStore = new CertStore(_certChain);
        }

        public CertManager(ICertChain certChain)
        {
            _certChain = certChain;
            _certStore = new CertStore(_certChain);
            _certInstaller = new CertInstaller(_certChain);
        }

        public void AssignTokenStore(ITokenStore tokenStore)
        {
            _tokenStore = tokenStore;
        }

        public CertPackage AcquireCert(ICertGenerator certGenerator)
        {
            // Generation is left entirely to the supplied generator, and no field of this manager
            // is used.
            return certGenerator.Generate();
        }

        public void InstallCert(CertPackage certPackage, StoreLocation storeLocation)
        {
            // The token store passed here is whatever AssignTokenStore last set, or null if it was
            // never called.
            _certInstaller.Store(certPackage, storeLocation, _tokenStore);
        }

        public Boolean CertValid()
        {
            return _certStore.UserCertExists();
        }

        public void RemoveCert(StoreLocation storeLocation)
        {
            _certStore.Remove(storeLocation);
        }

        public string CertExpirationDate
        {
            get
            {
                try
                {
                    return _certStore.ExpirationDate;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                    return "";
                }
            }
        }

        public Int32 CertExpirationDays
        {
            get
            {
                try
                {
                    // Callers get -1 when no user certificate exists and also when reading throws.
                    // A certificate past expiry can also give zero or a negative count, so -1
                    // alone does not tell these cases apart.
                    if (_certStore.UserCertExists())
                    {
                        return _certStore.ExpirationDays;
                    } else
                    {
                        return -1;
                    }
                    
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                    return -1;
                }
            }
        }
    }
}
