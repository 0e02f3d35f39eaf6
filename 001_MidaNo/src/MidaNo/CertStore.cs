/*
 * Reads and changes the Windows X509 stores for each certificate type that the chain lists for a
 * store location. Store imports a package and, for each type, replaces, adds or removes
 * certificates matched by subject name, and Remove deletes the matches. UserCertExists,
 * ExpirationDate and ExpirationDays look only at the user certificate type. Store and Remove log
 * and rethrow failures, while the read paths log and fall back to false or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace MidaNo
{
    public class CertStore : ICertStore
    {
        private ICertChain _certChain;

        public CertStore(ICertChain certChain)
        {
            _certChain = certChain;
        }

        public void Store(CertPackage certPackage, StoreLocation storeLocation)
        {
            try
            {
                X509Certificate2Collection collection = certPackage.MakeCollection(storeLocation);
                // storeLocation are constant
                // permissions are constant

                foreach (CertType certType in _certChain.GetCertsForStore(storeLocation))
                {
                    // FindBySubjectName matches any subject containing CertName, so one name can
                    // match several certificates. Because validOnly is false, expired or untrusted
                    // ones are included.
                    X509Certificate2Collection found = collection.Find(X509FindType.FindBySubjectName, certType.CertName,false);

                    using (X509Store store = new X509Store(certType.CertStoreName, certType.CertStoreLocation))
                    {
                        // MaxAllowed opens the store with the highest access the caller holds,
                        // which the remove and add calls below need.
                        store.Open(OpenFlags.MaxAllowed);
                        X509Certificate2Collection currentCerts = store.Certificates.Find(X509FindType.FindBySubjectName, certType.CertName, false);

                        // The flags give three outcomes. Install with Replace removes existing
                        // matches and then adds the new ones. Install alone adds beside existing
                        // matches. Without Install, matches are removed and nothing is added.
                        if (certType.Replace || !certType.Install)
                        {
                            store.RemoveRange(currentCerts);
                        }
                        if (certType.Install)
                        {
                            store.AddRange(found);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw;
            }
        }

        public void Remove(StoreLocation storeLocation)
        {
            try
            {
                foreach (CertType certType in _certChain.GetCertsForStore(storeLocation))
                {
                    // This opens the store at the passed storeLocation, whereas Store uses
                    // certType.CertStoreLocation.
                    using (X509Store store = new X509Store(certType.CertStoreName, storeLocation))
                    {
                        store.Open(OpenFlags.MaxAllowed);
                        X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindBySubjectName, certType.CertName, false);
                        store.RemoveRange(found);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw;
            }
        }


        public Boolean UserCertExists()
        {
            bool found = false;
            try
            {
                CertType certType = _certChain.GetUserCertType();
                
                using (X509Store store = new X509Store(certType.CertStoreName, certType.CertStoreLocation))
                {
                    store.Open(OpenFlags.ReadOnly);
                    X509Certificate2Collection cers = store.Certificates.Find(X509FindType.FindBySubjectName, certType.CertName, false);
                    // Any certificate whose subject contains the name counts, expired ones
                    // included.
                    found = cers.Count > 0;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                found = false;
            }

            return found;
        }

        public string ExpirationDate
        {
            get
            {
                string expirationDate = "";

                try
                {
                    CertType certType = _certChain.GetUserCertType();

                    using (X509Store store = new X509Store(certType.CertStoreName, certType.CertStoreLocation))
                    {
                        store.Open(OpenFlags.ReadOnly);
                        X509Certificate2Collection cert = store.Certificates.Find(X509FindType.FindBySubjectName, certType.CertName, false);
                        if (cert.Count > 0)
                        {
                            // Only the first match is read, so with several matches their order in
                            // the store decides which expiry is reported. The string is local time
                            // in the current culture's format.
                            expirationDate = cert[0].GetExpirationDateString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                    expirationDate = "";
                }

                return expirationDate;
            }
        }

        public Int32 ExpirationDays
        {
            get
            {
                // When no certificate is found, ExpirationDate is empty and DateTime.Parse throws,
                // which is why CertManager checks UserCertExists first and catches. TotalDays is
                // truncated toward zero, so 29.9 days gives 29 and -0.5 gives 0.
                TimeSpan span = DateTime.Parse(this.ExpirationDate) - DateTime.Now;
                return (Int32)span.TotalDays;
            }
        }

        public bool Verify()
        {
            // Identical to UserCertExists.
            return UserCertExists();
        }
    }
}
