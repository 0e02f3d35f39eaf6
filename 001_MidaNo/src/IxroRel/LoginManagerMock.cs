/*
 * Simulates login and logout against mocked services, using the shared TokenStoreMock singleton as
 * the record of being logged in. Login enrolls the device with a grant token through
 * LoginServiceRequestMock and stores the bearer token only when the returned tokens are valid.
 * Logout revokes the stored token, clears the user certificate through CertManagerMock, and
 * removes the token. The login state queries read the token store, and StartSimulation hands off
 * to the owned LoginMonitorMock.
 */
using MidaNo;
using System.Security.Cryptography.X509Certificates;

namespace IxroRel
{
    public sealed class LoginManagerMock : ILoginManager
    {
        LoginMonitorMock _loginMonitor;
        LoginServiceRequestMock _loginServiceRequest;
        ICertManager _certManager;

        private string _hostSubdomain = "aldanexincmock";
        public LoginManagerMock()
        {
            // This is the shared instance, so requests from this manager and from a
            // LoginMonitorMock built with its default constructor go through the same object.
            _loginServiceRequest = LoginServiceRequestMock.Instance;
            _loginMonitor = new LoginMonitorMock();
            _certManager = new CertManagerMock();
        }

        /// <summary>
        /// Only the monitor needs disposal; it stops its timer if a simulation was started.
        /// </summary>
        public void Dispose()
        {
            if (_loginMonitor != null)
            {
                _loginMonitor.Dispose();
            }

            return;
        }

        public void Login(string grantToken)
        {
            var deviceSignature = new DeviceSignature();

            var deviceInfo = deviceSignature.getDeviceInfo();

            var authTokens = _loginServiceRequest.EnrollDeviceWithUser(grantToken, deviceInfo);
            if (authTokens.Valid)
            {
                TokenStoreMock.Instance.AssignToken(authTokens.Bearer);
                TokenStoreMock.Instance.Store();
            }
            else
            {
                // When the tokens are invalid nothing is stored, so IsLoggedIn keeps whatever
                // state the token store already had.
                Logger.Info("authTokens not valid");
            }
        }

        public void Logout()
        {
            // The revocation is sent with the stored token before that token is removed in the
            // last step. Removing it first would leave nothing stored to send here.
            _loginServiceRequest.RevokeLogin(TokenStoreMock.Instance.Retrieve());
            _certManager.RemoveCert(StoreLocation.CurrentUser);
            TokenStoreMock.Instance.Remove();
        }

        public bool IsLoggedIn()
        {
            return TokenStoreMock.Instance.IsValid();
        }

        public bool CheckLoginStatus()
        {
            return TokenStoreMock.Instance.IsValid();
        }

        public string HostSubdomain
        {
            get { return _hostSubdomain; }
            set { _hostSubdomain = value; }
        }

        public ILoginMonitor Monitor
        {
            get { return _loginMonitor; }
        }

        public void StartSimulation()
        {
            _loginMonitor.StartSimulation();
        }
    }
}
