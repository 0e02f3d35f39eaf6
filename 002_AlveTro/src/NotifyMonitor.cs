using System;
using System.Timers;
using MidaNo;
using MidaNo.Device.Package;
using MidaNo.Settings;
using AlveTro.Properties;

namespace AlveTro
{
    /// <summary>
    /// Raises the toasts: the change-password toast while the password is near its expiry, checked
    /// every few hours, and the update toast when the package manager holds an update.
    /// </summary>
    public class NotifyMonitor : IDisposable
    {
        private static readonly double PasswordExpirationInterval = TimeSpan.FromHours(4).TotalMilliseconds;
        private static readonly TimeSpan UpdateNotificationInterval = TimeSpan.FromDays(1);

        private readonly object _lock = new object();
        private readonly ILoginMonitor _loginMonitor;
        private readonly IPackageManager _packageManager;
        private readonly IUpdateSettings _updateSettings = new UpdateSettings();
        private Timer _passwordExpirationTimer;
        private Timer _updateTimer;
        private bool _disposed;

        public NotifyMonitor(ILoginMonitor loginMonitor, IPackageManager packageManager)
        {
            _loginMonitor = loginMonitor;
            _packageManager = packageManager;
        }

        public void StartPasswordExpirationTimer()
        {
            _passwordExpirationTimer = new Timer(PasswordExpirationInterval);
            _passwordExpirationTimer.AutoReset = true;
            _passwordExpirationTimer.Elapsed += (sender, e) => CheckStatus();
            _passwordExpirationTimer.Start();
        }

        /// <summary>
        /// CheckLoginStatus also passes the state to the monitor's status updaters (the tray icon).
        /// A logged-out user gets no toast.
        /// </summary>
        public void CheckStatus()
        {
            try
            {
                if (_loginMonitor.CheckLoginStatus())
                {
                    var expiry = _loginMonitor.PasswordExpirationRequest();
                    var message = expirationMessage(expiry);
                    if (message != null)
                    {
                        Toaster.CreateChangePasswordToaster(message).MakeToast();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
            }
        }

        /// <summary>
        /// The next poll for an update waits for the package manager's NextPollingInterval: until
        /// UpdateNextNotification, or a few seconds when that is unset or past.
        /// </summary>
        public void RestartUpdateTimer()
        {
            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }
                _updateTimer?.Dispose();
                _updateTimer = new Timer(_packageManager.NextPollingInterval);
                _updateTimer.AutoReset = false;
                _updateTimer.Elapsed += UpdateTimer_Elapsed;
                _updateTimer.Start();
            }
        }

        private void UpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _packageManager.GetUpdatedPackageInformation();
                // Set after every poll, not only before a toast: unset, it would poll again within
                // seconds.
                _updateSettings.UpdateNextNotification = DateTime.Now + UpdateNotificationInterval;
                if (_packageManager.UpdateAvailable)
                {
                    Toaster.CreateUpdateAvailableToast(_updateSettings.DownloadedUpdateFileName, _updateSettings.DownloadedUpdateHash).MakeToast();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            RestartUpdateTimer();
        }

        /// <summary>
        /// The toast's text for the expiry, or null when it is not near, never comes, or is
        /// unknown.
        /// </summary>
        private static string expirationMessage(PasswordExpiry expiry)
        {
            switch (expirationStatus(expiry))
            {
                case ExpirationStatus.Expired:
                    return Labels.PasswordExpired;
                case ExpirationStatus.Today:
                    return Labels.PasswordExpiresToday;
                case ExpirationStatus.Tomorrow:
                    return Labels.PasswordExpiresTomorrow;
                case ExpirationStatus.VerySoon:
                case ExpirationStatus.Soon:
                    return string.Format(Labels.PasswordExpiresInDays, expiry.days);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Days left: below 0 Expired, 0 Today, 1 Tomorrow, up to 3 VerySoon, up to 7 Soon, more
        /// Normal.
        /// </summary>
        private static ExpirationStatus expirationStatus(PasswordExpiry expiry)
        {
            if (expiry == null || !expiry.statusValid || expiry.neverExpires || expiry.days > 7)
            {
                return ExpirationStatus.Normal;
            }
            if (expiry.days < 0)
            {
                return ExpirationStatus.Expired;
            }
            if (expiry.days == 0)
            {
                return ExpirationStatus.Today;
            }
            if (expiry.days == 1)
            {
                return ExpirationStatus.Tomorrow;
            }
            return expiry.days <= 3 ? ExpirationStatus.VerySoon : ExpirationStatus.Soon;
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
                _passwordExpirationTimer?.Dispose();
                _updateTimer?.Dispose();
            }
        }
    }
}
