/*
 * Lists certificate types in the chain, in a given store location, and for the user.
 */
namespace MidaNo
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    public interface ICertChain
    {
        List<CertType> GetCertChain();

        List<CertType> GetCertsForStore(StoreLocation storeLocation);

        CertType GetUserCertType();
    }
}
