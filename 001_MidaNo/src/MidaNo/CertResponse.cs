/*
 * Serializable model of the certificate service reply, bound by property name during JSON
 * deserialization. ToString shows status, error flag and message, and leaves out the PKCS#12 data
 * and passphrase.
 */
using System;

namespace MidaNo
{
    [System.Serializable]
    public class CertResponse
    {
        public Int32 status { get; set; }
        public Boolean errors { get; set; }
        public string pkcs12 { get; set; }
        public string passphrase { get; set; }
        public string message { get; set; }
        public override string ToString()
        {
            return String.Format("[{0}] - [{1}] - [{2}]", status, errors, message);
        }
    }

}
