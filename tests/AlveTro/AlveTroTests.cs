/*
 * Runs the tray program's jobs end to end and checks them through what they leave behind: toasts
 * in the notification history, lines added to the shared log file, stored update settings and the
 * tray icon. Each test starts with its toast groups cleared and the log length noted, and Dispose
 * wipes the stored update download, so tests don't see each other's toasts, log lines or settings.
 * Toasts are read back by parsing their XML: Shown picks a group, Message takes the text, and
 * ButtonArguments parses one button's query string. FakeLoginMonitor gives NotifyMonitor a fixed
 * login state and password expiry.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using AlveTro;
using AlveTro.Properties;
using IxroRel;
using Microsoft.QueryStringDotNET;
using Microsoft.Toolkit.Uwp.Notifications;
using MidaNo;
using MidaNo.Device.Package;
using MidaNo.Mocks;
using Windows.UI.Notifications;
using Xunit;

namespace Security.Tests.AlveTro
{
    /// <summary>
    /// The tray program's jobs that run under Mono; toasts are read from the notification-centre
    /// stand-in.
    /// </summary>
    public class AlveTroTests : IDisposable
    {
        /// <summary>
        /// Length of the log file when the test began, or zero if there was no file; NewLog reads
        /// from this offset so only lines written during the test are searched.
        /// </summary>
        private readonly long _logStart;

        public AlveTroTests()
        {
            Logger.SetLogger("tests.log");
            // Taken after SetLogger so the length is that of the file the tests log to.
            _logStart = File.Exists(Logger.LogFileName) ? new FileInfo(Logger.LogFileName).Length : 0;
            // Clearing both groups makes Shown return only toasts raised by this test.
            DesktopNotificationManagerCompat.History.RemoveGroup(Toaster.ChangePasswordGroup);
            DesktopNotificationManagerCompat.History.RemoveGroup(Toaster.UpdateAvailableGroup);
        }

        public void Dispose()
        {
            // Writing nulls clears the stored download and the next notification time, so a later
            // test finds no update left by this one.
            var updateSettings = new UpdateSettings();
            updateSettings.SetUpdateFileInformation(null, null, null, null);
            updateSettings.UpdateNextNotification = null;
        }

        [Fact]
        public void UpdateSettingsStoresTheDownloadCipheredAndReadsItBack()
        {
            var next = new DateTime(2030, 1, 2, 3, 4, 5);
            new UpdateSettings().SetUpdateFileInformation("3.3.0.0", "https://aldanex.com/d.msi", "file-1", "hash-1");
            new UpdateSettings().UpdateNextNotification = next;

            // Reload rereads the saved settings, so the asserts check what was persisted rather
            // than values still held in Settings.Default.
            Settings.Default.Reload();
            Assert.NotEmpty(Settings.Default.DownloadedUpdateFileName);
            // The stored file name differs from "file-1", so it is kept ciphered; the round trip
            // below shows UpdateSettings deciphers all five values again.
            Assert.NotEqual("file-1", Settings.Default.DownloadedUpdateFileName);
            var read = new UpdateSettings();
            Assert.Equal(("3.3.0.0", "https://aldanex.com/d.msi", "file-1", "hash-1", next),
                (read.DownloadedUpdateVersion, read.DownloadedUpdateUrl, read.DownloadedUpdateFileName, read.DownloadedUpdateHash, read.UpdateNextNotification));
        }

        [Fact]
        public void ChangePasswordToastReplacesTheEarlierOneAndCarriesTheUrl()
        {
            // Both toasts go to the same group, and Single below proves that the second replaced
            // the first instead of being added beside it.
            Toaster.CreateChangePasswordToaster("first").MakeToast();
            Toaster.CreateChangePasswordToaster("Your password expires in 3 days.").MakeToast();

            var toast = Shown(Toaster.ChangePasswordGroup).Single();
            Assert.Equal("Your password expires in 3 days.", Message(toast));
            // The Change button's arguments carry the change-password action and the URL from
            // HostDomainUrl, which the activator reads when the button is clicked.
            var change = ButtonArguments(toast, "Change");
            Assert.Equal(ActivatorConstants.ChangePasswordAction, change[ActivatorConstants.ActionKey]);
            Assert.Equal(new HostDomainUrl().ChangePassword, change[ActivatorConstants.ChangePasswordUrlKey]);
            Assert.Equal(ActivatorConstants.DismissAction, ButtonArguments(toast, "Later")[ActivatorConstants.ActionKey]);
        }

        [Fact]
        public void ChangePasswordActivationDoesNotOpenAForeignHost()
        {
            // The host begins with the expected domain but belongs to another one, so a check on
            // the start of the host would accept it; the activator must log it as invalid instead.
            var url = "https://aldanex.com.example.org/password/change";
            var arguments = new QueryString { { ActivatorConstants.ActionKey, ActivatorConstants.ChangePasswordAction }, { ActivatorConstants.ChangePasswordUrlKey, url } };

            // The arguments reach the activator as a query string, the same form a toast delivers,
            // and the log line is the only sign of the refusal.
            new AldaNexNotificationActivator().OnActivated(arguments.ToString(), null, "AldaNex.DesktopWindows");

            Assert.Contains("Invalid URL: " + url, NewLog());
        }

        /// <summary>
        /// The package manager downloads an update and stores it in the settings; the monitor's
        /// poll toasts it, and the toast's Update button is refused because the file is unsigned.
        /// </summary>
        [Fact]
        public void NotifyMonitorToastsADownloadedUpdateWhoseUnsignedInstallerIsRefused()
        {
            var updateSettings = new UpdateSettings();
            // The mock serves these three bytes as the installer, and their Base64 shows up later
            // as the toast's hash argument.
            var service = new UpdateNotificationsServiceMock { InstallerBytes = new byte[] { 1, 2, 3 } };
            service.AvailableUpdatedPackageInformation.Version = "99.0.0.0";
            // This mock reports every download as valid, so PackageManager stores it; the
            // signature is checked for real only at activation below.
            var installers = new InstallerManagerMock { VerificationResult = InstallerVerification.Valid };
            var packageManager = new PackageManager(new HostDomain(), service,
                new DeviceSignature(new DeviceIdentifierMock(), new DeviceEnvironmentMock(), new ProductSignatureMock()), updateSettings, installers);
            // Stored to the second, so the poll comes within two seconds.
            updateSettings.UpdateNextNotification = DateTime.Now.AddSeconds(2);

            using (var monitor = new NotifyMonitor(new FakeLoginMonitor(true, 30), packageManager))
            {
                // RestartUpdateTimer schedules the poll from UpdateNextNotification, and the spin
                // waits up to 10 seconds for the update toast.
                monitor.RestartUpdateTimer();
                Assert.True(SpinWait.SpinUntil(() => Shown(Toaster.UpdateAvailableGroup).Any(), 10000));
            }
            // After the toast the next notification has moved more than 23 hours ahead, so the
            // next poll does not toast the update again.
            Assert.True(updateSettings.UpdateNextNotification > DateTime.Now.AddHours(23));

            var update = ButtonArguments(Shown(Toaster.UpdateAvailableGroup).Single(), "Update");
            Assert.Equal(ActivatorConstants.UpdateAction, update[ActivatorConstants.ActionKey]);
            // The MSI location argument is the stored download file name, which the test resolves
            // against the temp folder below.
            Assert.Equal(updateSettings.DownloadedUpdateFileName, update[ActivatorConstants.UpdateMSILocationKey]);
            Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3 }), update[ActivatorConstants.UpdateHashKey]);

            // The file holds only the three mock bytes, so it carries no signature.
            var msi = Path.Combine(Path.GetTempPath(), update[ActivatorConstants.UpdateMSILocationKey]);
            File.WriteAllBytes(msi, new byte[] { 1, 2, 3 });
            try
            {
                // Activation checks the file itself and logs NotSigned for these bytes, whatever
                // the mock reported when they were downloaded.
                new AldaNexNotificationActivator().OnActivated(update.ToString(), null, "AldaNex.DesktopWindows");
                Assert.Contains("Installer Verification Failed: NotSigned", NewLog());
            }
            finally
            {
                // Deleted in finally so no installer file stays in the temp folder when an assert
                // fails.
                File.Delete(msi);
            }
        }

        [Theory]
        [InlineData(true, 2, "Your password expires in 2 days.")]
        [InlineData(true, -1, "Your password has expired.")]
        [InlineData(true, 30, null)]
        [InlineData(false, 2, null)]
        public void NotifyMonitorToastsOnlyANearPasswordExpiry(bool loggedIn, int days, string expected)
        {
            // CheckStatus runs one check at once instead of waiting for the timer; a null package
            // manager is enough because only the password expiry is toasted here.
            using (var monitor = new NotifyMonitor(new FakeLoginMonitor(loggedIn, days), null))
            {
                monitor.CheckStatus();
            }

            // SingleOrDefault gives null when no toast was shown: 30 days is not near enough and a
            // signed-out user gets no toast, while -1 days is worded as already expired.
            Assert.Equal(expected, Shown(Toaster.ChangePasswordGroup).Select(Message).SingleOrDefault());
        }

        [Theory]
        [InlineData(false, false, "tray_loggedout.ico", "AldaNex Desktop: not signed in")]
        [InlineData(true, false, "tray_loggedin.ico", "AldaNex Desktop: signed in")]
        [InlineData(true, true, "tray_update.ico", "AldaNex Desktop: update available")]
        public void TrayIconShowsTheState(bool loggedIn, bool updateAvailable, string iconName, string text)
        {
            using (var notifyIcon = new NotifyIcon())
            using (var stream = typeof(NotifyIconStateManager).Assembly.GetManifestResourceStream("AlveTro.Assets." + iconName))
            {
                // Setting LoggedIn and UpdateAvailable is enough to update the NotifyIcon's text
                // and icon; the manager object itself isn't kept.
                new NotifyIconStateManager(notifyIcon) { LoggedIn = loggedIn, UpdateAvailable = updateAvailable };

                Assert.Equal(text, notifyIcon.Text);
                // The icons are compared by the pixel at (16, 16), against the icon embedded under
                // AlveTro.Assets with the expected name.
                Assert.Equal(new Icon(stream).ToBitmap().GetPixel(16, 16), notifyIcon.Icon.ToBitmap().GetPixel(16, 16));
            }
        }

        private string NewLog()
        {
            // Opened with FileShare.ReadWrite because the logger may still hold the file open for
            // writing.
            using (var log = new FileStream(Logger.LogFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(log))
            {
                // The reader has read nothing yet, so after this seek ReadToEnd returns only the
                // text added since the constructor ran.
                log.Seek(_logStart, SeekOrigin.Begin);
                return reader.ReadToEnd();
            }
        }

        private static ToastNotification[] Shown(string group)
        {
            // Reads every toast in the notification history and keeps those of one group.
            return DesktopNotificationManagerCompat.History.GetHistory().Where(toast => toast.Group == group).ToArray();
        }

        private static string Message(ToastNotification toast)
        {
            // The toast's last text element holds its message.
            return XDocument.Parse(toast.Content.GetXml()).Descendants("text").Last().Value;
        }

        private static QueryString ButtonArguments(ToastNotification toast, string content)
        {
            // Single throws when no button, or more than one, has this label, which fails the
            // test.
            var action = XDocument.Parse(toast.Content.GetXml()).Descendants("action").Single(a => (string)a.Attribute("content") == content);
            return QueryString.Parse((string)action.Attribute("arguments"));
        }

        /// <summary>
        /// Gives the same login state to both status calls and always a valid expiry of the given
        /// days; updaters are ignored, so NotifyMonitor is never pushed a status.
        /// </summary>
        private class FakeLoginMonitor : ILoginMonitor
        {
            private readonly bool _loggedIn;
            private readonly int _days;

            public FakeLoginMonitor(bool loggedIn, int days)
            {
                _loggedIn = loggedIn;
                _days = days;
            }

            public bool IsLoggedIn() => _loggedIn;

            public bool CheckLoginStatus() => _loggedIn;

            public PasswordExpiry PasswordExpirationRequest() => new PasswordExpiry { days = _days, statusValid = true };

            public void AddStatusUpdater(LoginStatusUpdater loginStatusUpdater) { }

            public void RemoveStatusUpdater(LoginStatusUpdater loginStatusUpdater) { }
        }
    }
}
