/*
 * Fetches a device certificate from a web service. Generate builds a GET endpoint from the
 * certificate API path, with the identity token and device id as query parameters. Retrieve sends
 * it, with no auth token, to the host given by the host domain's Dsl, and parses the JSON reply
 * through CertParser. The parsed response is then wrapped in a CertPackage.
 */
using System;

namespace MidaNo
{
    public class CertGeneratorV2 : ICertGenerator
    {
        private ICertParser _certParser;
        private IHostDomain _hostDomain;

        private string _identityToken = "";
        private string _deviceId = "";

        public CertGeneratorV2(string identityToken, string deviceId, IHostDomain hostDomain)
        {
            _certParser = new CertParser();
            _hostDomain = hostDomain;

            _identityToken = identityToken;
            _deviceId = deviceId;
        }

        public CertPackage Generate()
        {
            try
            {
                var apiEndpoint = string.Format("{0}?jwt={1}&identifier={2}", Properties.API.Certificate_v4, _identityToken, _deviceId);

                var certResponse = Retrieve(apiEndpoint, null, ServiceRequestBase.RequestMethod.Get);

                CertPackage certPackage = new CertPackage(certResponse);

                return certPackage;
            }
            catch (Exception e)
            {
                // Retrieve already logs before rethrowing, so one failure there is logged twice
                // before reaching the caller.
                Logger.Error(e.ToString());
                throw;
            }
        }

        private CertResponse Retrieve(string apiEndpoint, string authToken, ServiceRequestBase.RequestMethod method)
        {
            try
            {
                // Dsl is read on every call, so changing the domain or data center before Generate
                // changes the target host.
                string host = _hostDomain.Dsl;

                ServiceRequest serviceRequest = new ServiceRequest();

                string json = serviceRequest.MakeRequest(host, apiEndpoint, authToken, null, method);

                return _certParser.Parse(json);
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                throw;
            }
        }
    }
}
