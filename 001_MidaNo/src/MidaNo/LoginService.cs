using System.Security.Cryptography.X509Certificates;

namespace MidaNo
{
    /// <summary>
    /// Signs a user in on this device: enrols the device with the grant token, then acquires the
    /// user's certificate and installs it, which stores the bearer token.
    /// </summary>
    public class LoginService
    {
        private readonly ICertManager _certManager;
        private readonly IDeviceSignature _deviceSignature;
        private readonly ILoginServiceRequest _loginServiceRequest;
        private readonly IHostDomain _hostDomain;

        public LoginService(ICertManager certManager, IDeviceSignature deviceSignature)
        {
            _certManager = certManager;
            _deviceSignature = deviceSignature ?? new DeviceSignature();
            _hostDomain = new HostDomain();
            _loginServiceRequest = new LoginServiceRequest(_hostDomain);
        }

        public void LoginUser(string grantToken, ITokenStore tokenStore)
        {
            var deviceInfo = _deviceSignature.getDeviceInfo();
            var authTokens = _loginServiceRequest.EnrollDeviceWithUser(grantToken, deviceInfo);
            if (!authTokens.Valid)
            {
                Logger.Info("authTokens not valid");
                return;
            }

            tokenStore.AssignToken(authTokens.Bearer);
            _certManager.AssignTokenStore(tokenStore);

            var certPackage = _certManager.AcquireCert(new CertGeneratorV2(authTokens.Jwt, deviceInfo.identifier, _hostDomain));
            _certManager.InstallCert(certPackage, StoreLocation.CurrentUser);
        }
    }
}
