/*
 * Holds a parsed certificate response and turns its base64 PKCS#12 payload into an X509
 * certificate collection. The key storage it chooses matches the target store location, and Status
 * is copied from the response at construction.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace MidaNo
{
    public class CertPackage
    {
        private CertResponse _certResponse { get; set; }
        public Int32 Status { get; set; }

        public CertPackage(CertResponse certResponse)
        {
            _certResponse = certResponse;
            Status = certResponse.status;
        }

        public X509Certificate2Collection MakeCollection(StoreLocation storeLocation)
        {
            X509Certificate2Collection collection = new X509Certificate2Collection();
            // PersistKeySet keeps the private keys after this collection is gone, so the
            // certificates stay usable once added to a store. LocalMachine gets machine key
            // storage, and every other location gets user key storage.
            if (storeLocation == StoreLocation.LocalMachine)
            {
                collection.Import(CertParser.DecodeCert(_certResponse.pkcs12),
                  _certResponse.passphrase,
                  X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
            }
            else
            {
                collection.Import(CertParser.DecodeCert(_certResponse.pkcs12),
                    _certResponse.passphrase,
                    X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.PersistKeySet);
            }

            return collection;
        }
    }
}
