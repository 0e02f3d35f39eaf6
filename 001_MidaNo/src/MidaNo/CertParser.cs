/*
 * Turns JSON text into a CertResponse and decodes base64 certificate data. When parsing fails, the
 * error is logged and returned as a CertResponse with errors set and the exception text as its
 * message, rather than thrown.
 */
using System;

using System.Security.Cryptography.X509Certificates;

namespace MidaNo
{
    public class CertParser : ICertParser
    {

        public CertResponse Parse(string data)
        {
            return ParseCertResponse(data);
        }

        public static Byte[] DecodeCert(string certData)
        {
            return Convert.FromBase64String(certData.Replace("\n", ""));
        }

        CertResponse ParseCertResponse(string input)
        {
            try
            {
                var certResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<CertResponse>(input);
                return certResponse;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return new CertResponse { errors = true, message = ex.ToString() };
            }
        }
    }
}
