using MidaNo;
using MidaNo.Device.Package;

namespace AlveTro
{
    /// <summary>
    /// The popup's view of the login state, kept from the login status messages that the monitor
    /// sends while the model is registered.
    /// </summary>
    public class LoginModel
    {
        private readonly IPackageManager _packageManager;
        private readonly ILoginMonitor _loginMonitor = new LoginMonitor();
        private LoginStatusMessage _loginStatus;

        public LoginModel(IPackageManager packageManager)
        {
            _packageManager = packageManager;
        }

        public void RegisterForUpdates()
        {
            _loginMonitor.AddStatusUpdater(LoginStatusChanged);
        }

        public void UnregisterForUpdates()
        {
            _loginMonitor.RemoveStatusUpdater(LoginStatusChanged);
        }

        /// <summary>
        /// False until a message with a valid expiry arrives, and for a password that never
        /// expires.
        /// </summary>
        public bool IsPasswordExpired()
        {
            var expiry = _loginStatus?.passwordExpiry;
            return expiry != null && expiry.statusValid && !expiry.neverExpires && expiry.days < 0;
        }

        private void LoginStatusChanged(LoginStatusMessage message)
        {
            _loginStatus = message;
        }
    }
}
