/*
 * Simulates a login service with a lazily created singleton whose constructor starts a repeating
 * 6000 ms timer. Each tick counts a password-days value down, and PasswordExpiryStatus reports the
 * current count. EnrollDeviceWithUser parses a fixed JSON response into tokens, and RevokeLogin
 * checks its argument against a stored bearer string. Dispose stops and releases the static timer.
 */
using System;
using System.Timers;
using MidaNo;

namespace IxroRel
{
    public sealed class LoginServiceRequestMock : ILoginServiceRequest, IDisposable
    {
        private string _bearerToken = "Bearer1234";
        private int _pwdDays;
        private int _simulationFrequency = 6000;
        private int _passwordDaysStart = 10;
        /// <summary>
        /// Static, so one timer is shared by the type even though each constructor call creates a
        /// new one.
        /// </summary>
        private static System.Timers.Timer _timer;
        private static LoginServiceRequestMock _instance = null;

        private LoginServiceRequestMock()
        {
            startSimulation();
        }

        private void startSimulation()
        {
            try
            {
                _pwdDays = _passwordDaysStart;

                // Create a timer with a six second interval.
                _timer = new System.Timers.Timer(_simulationFrequency);

                // Hook up the Elapsed event for the timer. 
                _timer.AutoReset = true;
                _timer.Elapsed += OnTimeout;
                _timer.Start();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        public static LoginServiceRequestMock Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The first access to Instance constructs the mock, which starts the countdown
                    // timer.
                    _instance = new LoginServiceRequestMock();
                }
                return _instance;
            }
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Enabled = false;
            _timer.Elapsed -= OnTimeout;
            _timer.Dispose();
            _timer = null;
        }

        /// <summary>
        /// Runs on each elapsed interval. Starting from 10, the sixteenth tick gives -6, which is
        /// below -5, so the value resets to 10. Readers therefore see values from 10 down to -5.
        /// </summary>
        private void OnTimeout(Object source, ElapsedEventArgs e)
        {
            _pwdDays--;

            if (_pwdDays < -5)
            {
                _pwdDays = _passwordDaysStart;
            }
        }

        // Return fixed test tokens for any grant token
        public AuthTokens EnrollDeviceWithUser(string grantToken, DeviceInfo deviceInfo)
        {
            string successResponse = "{\"bearer\":\r\n          {\"token_type\": \"bearer\",\r\n           \"refresh_token\": \"test_refresh_token\",\r\n           \"expires_in\": \"315619199\",\r\n           \"access_token\": \"test-access-token\",\r\n           \"id_token\": \"test-id-token\"},\r\n           \"jwt\": \"test-jwt-token\"}";

            return LoginTokenParser.parseResponse(successResponse);
        }

        //Revoke login for the specified user
        public void RevokeLogin(string bearerToken)
        {
            // A mismatched token clears the stored string, so later calls compare against an empty
            // value.
            if (bearerToken != _bearerToken)
            {
                Logger.Debug("Bearer token is not valid");
                _bearerToken = "";
            }
            LoginStatusMessage statusMsg = new LoginStatusMessage();
            statusMsg.loggedIn = false;
        }

        //Return password expiry for the specified user
        public PasswordExpiry PasswordExpiryStatus(string bearerToken)
        {
            PasswordExpiry pwdExpiry = new PasswordExpiry();
            pwdExpiry.neverExpires = false;
            // The current countdown value set by OnTimeout, between 10 and -5.
            pwdExpiry.days = _pwdDays;
            pwdExpiry.statusValid = true;

            return pwdExpiry;
        }
    }
}
