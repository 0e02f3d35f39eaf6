/*
 * Describes the expected certificate chain as JSON and answers questions about it. The default
 * constructor keeps a built-in list of three entries, while the other accepts any JSON array.
 * Every query deserializes that text into CertType objects afresh. The two lookups then filter the
 * result by store location or pick the current user's personal store entry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;

namespace MidaNo
{
	public class CertChain : ICertChain
	{
		/// <summary>
		/// Json.NET accepts the single quotes. The StoreName and StoreLocation strings must match
		/// enum member names for the StringEnumConverter on CertType to read them.
		/// </summary>
		private string _certJson = @"
    [{
        'CertName': 'AldaNex Inc Root CA',
        'StoreName': 'Root',
        'StoreLocation': 'LocalMachine',
        'Replace': false,
        'Install': false
     },
     {
        'CertName': 'AldaNex Inc Intermediate CA',
        'StoreName': 'CertificateAuthority',
        'StoreLocation': 'CurrentUser',
        'Replace': false,
        'Install': false
     },
     {
        'CertName': '|AldaNexDesktop',
        'StoreName': 'My',
        'StoreLocation': 'CurrentUser',
        'Replace': true,
        'Install': true
     }
    ]";

        public CertChain()
        {
        }

        public CertChain(string json)
        {
            _certJson = json;
        }

        public List<CertType> GetCertChain()
        {
            // Nothing is cached, so every call, including each lookup below, reparses the JSON,
            // and malformed text throws from here.
            return JsonConvert.DeserializeObject<List<CertType>>(_certJson);
        }

        public List<CertType> GetCertsForStore(StoreLocation storeLocation)
        {
            var certs = new List<CertType>();
            var certChain = GetCertChain();

            foreach (CertType cert in certChain)
            {
                // With the default JSON, LocalMachine yields the root entry alone and CurrentUser
                // yields the other two.
                if (cert.CertStoreLocation == storeLocation)
                {
                    certs.Add(cert);
                }
            }

            return certs;
        }

        public CertType GetUserCertType()
        {
            foreach (var cert in GetCertChain())
            {
                // Returns the first match in list order, or null if no entry sits in the
                // CurrentUser My store. With the default JSON, the match is the third entry.
                if (cert.CertStoreLocation == StoreLocation.CurrentUser
                    && cert.CertStoreName == StoreName.My)
                {
                    return cert;
                }
            }

            return null;
        }
    }
}
