/*
 * Signs the current user in and out. Login goes through LoginService into the token store, while
 * logout revokes the stored token, removes the certificate from the current user's store and
 * deletes the token.
 */
using System.Security.Cryptography.X509Certificates;

namespace MidaNo
{
    public class LoginManager : ILoginManager
    {
        private readonly ICertManager _certManager = new CertManager();
        private readonly ITokenStore _tokenStore = new TokenStore();
        private readonly ILoginServiceRequest _loginServiceRequest = new LoginServiceRequest();

        public void Login(string grantToken)
        {
            new LoginService(_certManager, null).LoginUser(grantToken, _tokenStore);
        }

        public void Logout()
        {
            // The stored token is read before anything is removed, so revocation still has it.
            _loginServiceRequest.RevokeLogin(_tokenStore.Retrieve());
            // If revocation throws, this step and the token removal are skipped, so the user stays
            // signed in locally.
            _certManager.RemoveCert(StoreLocation.CurrentUser);
            _tokenStore.Remove();
        }

        public bool IsLoggedIn()
        {
            return _tokenStore.IsValid();
        }

        public bool CheckLoginStatus()
        {
            return _tokenStore.IsValid();
        }
    }
}
