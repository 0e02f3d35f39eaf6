/*
 * Periodically publishes a simulated login status to subscribed callbacks. StartSimulation starts
 * a repeating timer. Each tick builds a LoginStatusMessage from the token store's validity, a
 * fixed certificate expiry count, a password expiry lookup and a network check, then calls every
 * registered updater. Subscribers live in a static list guarded by a static lock, so they are
 * shared by all instances. Dispose detaches and releases the timer.
 */
using MidaNo;
using System;
using System.Collections.Generic;

namespace IxroRel
{
    public sealed class LoginMonitorMock : ILoginMonitor
    {
        /// <summary>
        /// This field is static, so constructing another monitor replaces the service request used
        /// by every instance.
        /// </summary>
        private static ILoginServiceRequest _loginServiceRequest = null;

        //Subscriber Update
        static readonly object _lock = new object();
        static List<LoginStatusUpdater> _loginStatusUpdaters = new List<LoginStatusUpdater>();

        private System.Timers.Timer _timer;
        /// <summary>
        /// The interval is in milliseconds; with AutoReset the status is published every six
        /// seconds.
        /// </summary>
        private int _timeoutInterval = 6000;

        public LoginMonitorMock()
        {
            _loginServiceRequest = LoginServiceRequestMock.Instance;
        }

        public LoginMonitorMock(ILoginServiceRequest serviceRequest)
        {
            _loginServiceRequest = serviceRequest;
        }

        public void StartSimulation()
        {
            Logger.Info("Start simulation");
            _timer = new System.Timers.Timer(_timeoutInterval);
            _timer.AutoReset = true;
            _timer.Elapsed += OnTimeout;
            _timer.Start();
        }

        public void Dispose()
        {
            if (_timer == null)
            {
                return;
            }

            _timer.Stop();
            _timer.Enabled = false;
            // Unhooking the handler and clearing the field makes a second Dispose return early at
            // the null check.
            _timer.Elapsed -= OnTimeout;
            _timer.Dispose();
            _timer = null;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread pool thread, so updaters are called off
        /// the thread that subscribed them.
        /// </summary>
        private void OnTimeout(object source, System.Timers.ElapsedEventArgs e)
        {
            var loginStatusMessage = new LoginStatusMessage();

            loginStatusMessage.loggedIn = CheckLoginStatus();
            loginStatusMessage.certExpirationDays = 42;
            loginStatusMessage.passwordExpiry = PasswordExpirationRequest();

            // A DeviceEnvironment, not the mock, supplies the network flag, and a new one is
            // created on each tick.
            IDeviceEnvironment deviceEnvironment = new DeviceEnvironment();
            loginStatusMessage.networkConnected = deviceEnvironment.IsNetworkAvailable();

            SendNotification(loginStatusMessage);
        }

        private void SendNotification(LoginStatusMessage message)
        {
            List<LoginStatusUpdater> updaters;
            // The list is copied under the lock and the callbacks run on the copy outside it. That
            // way an updater can add or remove subscribers without invalidating the loop.
            lock (_lock)
            {
                updaters = new List<LoginStatusUpdater>(_loginStatusUpdaters);
            }
            foreach (var updater in updaters)
            {
                updater(message);
            }
        }

        public bool CheckLoginStatus()
        {
            return IsLoggedIn();
        }

        public bool IsLoggedIn()
        {
            return TokenStoreMock.Instance.IsValid();
        }

        public PasswordExpiry PasswordExpirationRequest()
        {
            try
            {
                // When logged out, a default PasswordExpiry is returned without any service call.
                // When logged in, a fixed bearer string is sent rather than the stored token.
                if (CheckLoginStatus())
                {
                    return _loginServiceRequest.PasswordExpiryStatus("BearerToken1234");
                }
                return new PasswordExpiry();
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                throw;
            }
        }


        //Subscriber Update
        public void AddStatusUpdater(LoginStatusUpdater loginStatusUpdater)
        {
            lock (_lock)
            {
                // Duplicates are allowed, so a callback added twice fires twice per tick, and each
                // Remove call takes out only its first occurrence.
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
