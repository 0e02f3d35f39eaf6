/*
 * Simulates certificate management with two flags instead of real certificate stores. Either
 * AcquireCert overload sets the acquired flag and returns null. InstallCert marks the certificate
 * stored only if it was acquired first, CertValid reports the stored flag, and RemoveCert clears
 * both. So only the order acquire, install, then check yields true.
 */
using System.Security.Cryptography.X509Certificates;
using MidaNo;

namespace IxroRel
{
    public class CertManagerMock : ICertManager
    {
        private bool _certAcquired;
        private bool _certStored;

        public CertManagerMock()
        {
        }

        public void AssignTokenStore(ITokenStore tokenStore)
        {
            return;
        }

        public CertPackage AcquireCert()
        {
            _certAcquired = true;
            return null;
        }

        public CertPackage AcquireCert(ICertGenerator certGenerator)
        {
            _certAcquired = true;
            return null;
        }

        public void InstallCert(CertPackage certPackage, StoreLocation storeLocation)
        {
            // Calling InstallCert before any AcquireCert leaves CertValid false, and the package
            // and store location are ignored either way.
            if (_certAcquired == true)
            {
                _certStored = true;
            }
        }

        public bool CertValid()
        {
            return _certStored;
        }

        public void RemoveCert(StoreLocation storeLocation)
        {
            _certStored = false;
            _certAcquired = false;
        }

        /// <summary>
        /// Both expiration values are fixed and do not follow the flags.
        /// </summary>
        public string CertExpirationDate
        {
            get
            {
                return "2018/12/31";
            }
        }

        public int CertExpirationDays
        {
            get
            {
                return 42;
            }
        }
    }
}
