/*
 * Satisfies the certificate installer interface with no effect: storing and removing do nothing,
 * and the token store argument is ignored.
 */
using System.Security.Cryptography.X509Certificates;

namespace IxroRel
{
    public class CertInstallerMock : MidaNo.ICertInstaller
    {
        public void Store(MidaNo.CertPackage certPackage, StoreLocation storeLocation,  MidaNo.ITokenStore tokenStore = null)
        {
        }
        public void Remove(StoreLocation storeLocation)
        {
        }
    }
}
