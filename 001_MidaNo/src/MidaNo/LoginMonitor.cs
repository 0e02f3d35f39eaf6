/*
 * Reports login state to registered callbacks. CheckLoginStatus gathers token presence,
 * certificate expiry, password expiry and network state into one message and passes it to every
 * updater in a list shared by all instances.
 */
using System;
using System.Collections.Generic;

namespace MidaNo
{
    public class LoginMonitor : ILoginMonitor
    {
        private static readonly object _lock = new object();
        /// <summary>
        /// Because the list is static, updaters added through any instance receive the status
        /// messages of every instance; access is guarded by _lock.
        /// </summary>
        private static List<LoginStatusUpdater> _loginStatusUpdaters = new List<LoginStatusUpdater>();

        private readonly ITokenStore _tokenStore = new TokenStore();
        private readonly ICertManager _certManager = new CertManager();
        private readonly IDeviceEnvironment _deviceEnvironment = new DeviceEnvironment();
        private readonly ILoginServiceRequest _loginServiceRequest = new LoginServiceRequest();

        public bool IsLoggedIn()
        {
            return _tokenStore.IsValid();
        }

        /// <summary>
        /// Builds the status message, hands it to every updater and returns the login state.
        /// </summary>
        public bool CheckLoginStatus()
        {
            // The fields are evaluated in order, so the token store is read once here and again
            // inside PasswordExpirationRequest.
            var message = new LoginStatusMessage
            {
                loggedIn = IsLoggedIn(),
                certExpirationDays = _certManager.CertExpirationDays,
                passwordExpiry = PasswordExpirationRequest(),
                networkConnected = _deviceEnvironment.IsNetworkAvailable()
            };

            List<LoginStatusUpdater> updaters;
            lock (_lock)
            {
                // Callbacks run on a copy, outside the lock, so an updater may add or remove
                // updaters without changing the list being enumerated. An updater that throws ends
                // the loop for the remaining updaters.
                updaters = new List<LoginStatusUpdater>(_loginStatusUpdaters);
            }
            foreach (var updater in updaters)
            {
                updater(message);
            }
            return message.loggedIn;
        }

        public PasswordExpiry PasswordExpirationRequest()
        {
            try
            {
                if (IsLoggedIn())
                {
                    return _loginServiceRequest.PasswordExpiryStatus(_tokenStore.Retrieve());
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
            // When the user is signed out or the request fails, the result is a default
            // PasswordExpiry whose statusValid is false.
            return new PasswordExpiry();
        }

        public void AddStatusUpdater(LoginStatusUpdater loginStatusUpdater)
        {
            lock (_lock)
            {
                _loginStatusUpdaters.Add(loginStatusUpdater);
            }
        }

        public void RemoveStatusUpdater(LoginStatusUpdater loginStatusUpdater)
        {
            lock (_lock)
            {
                _loginStatusUpdaters.Remove(loginStatusUpdater);
            }
        }
    }
}
