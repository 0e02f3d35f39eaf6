/*
 * Sends login calls to the host from IHostDomain.Dsl. The grant or bearer token goes in the header
 * argument of MakeRequest, and any signed payload goes in its data argument.
 */
using Newtonsoft.Json;

namespace MidaNo
{
    public class LoginServiceRequest : ILoginServiceRequest
    {
        private readonly IHostDomain _hostDomain;

        public LoginServiceRequest() : this(new HostDomain())
        {
        }

        public LoginServiceRequest(IHostDomain hostDomain)
        {
            _hostDomain = hostDomain;
        }

        public AuthTokens EnrollDeviceWithUser(string grantToken, DeviceInfo deviceInfo)
        {
            // The device signature is built from the same grant token that authorizes the enrol
            // request.
            var signatureToken = DeviceSignatureTokenV2.generate(grantToken, deviceInfo);
            var json = new ServiceRequest().MakeRequest(_hostDomain.Dsl, Properties.API.Enroll_v4, grantToken, signatureToken, ServiceRequestBase.RequestMethod.Post);
            return LoginTokenParser.parseResponse(json);
        }

        public void RevokeLogin(string bearerToken)
        {
            // The returned text is discarded.
            new ServiceRequest().MakeRequest(_hostDomain.Dsl, Properties.API.Revoke_v3, bearerToken, null, ServiceRequestBase.RequestMethod.Post);
        }

        public PasswordExpiry PasswordExpiryStatus(string bearerToken)
        {
            var json = new ServiceRequest().MakeRequest(_hostDomain.Dsl, Properties.API.PasswordExpiryStatus_v3, bearerToken, null, ServiceRequestBase.RequestMethod.Get);
            // The JSON body maps directly onto the properties of PasswordExpiry.
            return JsonConvert.DeserializeObject<PasswordExpiry>(json);
        }
    }
}
