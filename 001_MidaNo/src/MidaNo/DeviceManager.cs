/*
 * Registers and unregisters this device with the service at the host domain's Dsl address. Both
 * registration calls wrap a token and the device info into a JSON body and send it as a
 * bearer-authorized POST. The first returns only the subdomain from the reply, and the second
 * returns the raw reply. UnregisterDevice posts a wipe request with the stored token when there is
 * one, then removes the stored token.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using MidaNo.Properties;


namespace MidaNo
{
    public class DeviceManager : IDeviceManager
    {
        private IHostDomain _hostDomain;

        public DeviceManager()
        {
            _hostDomain = new HostDomain();
        }

        public DeviceManager(IHostDomain hostDomain)
        {
            _hostDomain = hostDomain;
        }

        public string RegisterDevice(string installToken, DeviceInfo deviceInfo)
        {
            var apiPoint = API.DeviceQuickRegister_v1;
            var serviceRequest = new ServiceRequest();
            var signatureToken = DeviceSignatureToken.generate(installToken, deviceInfo);
            // The token is sent twice, as the bearer header and inside the JSON body.
            var jsonResult = serviceRequest.MakeRequest(_hostDomain.Dsl, apiPoint, installToken, signatureToken, ServiceRequestBase.RequestMethod.Post);
            return JsonConvert.DeserializeObject<RegisterResponse>(jsonResult).subdomain;
        }

        public string RegisterDeviceAfterLogin(string grantToken, DeviceInfo deviceInfo)
        {
            var apiPoint = API.DeviceRegister_v1;
            var serviceRequest = new ServiceRequest();
            var signatureToken = DeviceSignatureTokenV2.generate(grantToken, deviceInfo);
            var jsonResult = serviceRequest.MakeRequest(_hostDomain.Dsl, apiPoint, grantToken, signatureToken, ServiceRequestBase.RequestMethod.Post);
            return jsonResult;
        }

        public void UnregisterDevice()
        {
            var apiPoint = API.Wipe_v3;
            TokenStore tokenStore = new TokenStore();
            var token = tokenStore.Retrieve();

            if (!string.IsNullOrEmpty(token))
            {
                var url = _hostDomain.Dsl;
                var serviceRequest = new ServiceRequest();
                serviceRequest.MakeRequest(url, apiPoint, token, null, ServiceRequestBase.RequestMethod.Post);
            }

            // Removal runs even when no token was stored, but if the wipe request throws, this
            // line is skipped and the token stays.
            tokenStore.Remove();
        }
    }
}
