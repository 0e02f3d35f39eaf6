/*
 * Builds a certificate package from a local file instead of a network call. The constructor keeps
 * a file path and password, and Generate reads the file's bytes, Base64-encodes them as the pkcs12
 * field, and pairs them with the password in a CertResponse that CertPackage is built from.
 */
using System;

namespace IxroRel
{
    public class CertGeneratorMock : MidaNo.ICertGenerator
    {
        string _certFilePath = "";
        string _certPwd = "";

        public CertGeneratorMock(string certFilePath, string certPwd)
        {
            _certFilePath = certFilePath;
            _certPwd = certPwd;
        }

        public MidaNo.CertPackage Generate()
        {
            MidaNo.CertPackage certPackage = null;
            MidaNo.CertResponse certResponse = null;

            try
            {
                // A missing or unreadable file throws here, and the catch logs and rethrows it, so
                // a failure reaches the caller as an exception rather than a null return.
                certResponse = new MidaNo.CertResponse { pkcs12 = Convert.ToBase64String(System.IO.File.ReadAllBytes(_certFilePath)), passphrase = _certPwd };

                certPackage = new MidaNo.CertPackage(certResponse);
            }
            catch (Exception e)
            {
                MidaNo.Logger.Error(e.ToString());
                throw;
            }

            return certPackage;
        }
    }
}
