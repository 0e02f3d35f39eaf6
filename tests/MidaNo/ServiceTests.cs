/*
 * Drives the library's sign-in, sign-out, device and update jobs against the HTTP sign-in service
 * whose program is in this document. Sign-in posts the web login form for a grant token, then
 * LoginService enrols the device and gets the certificate through RecordingInstaller, which stores
 * the token so that later TokenStore instances read the bearer back. The constructor sets the
 * shared HostDomain subdomain and Dispose removes the stored token, so each test starts signed
 * out. Update tests pair the real or a mock update service with UpdateSettingsMock and
 * InstallerManagerMock to see what PackageManager saves and offers.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using IxroRel;
using MidaNo;
using MidaNo.Device.Package;
using MidaNo.Mocks;
using MidaNo.Security.Validation;
using MidaNo.Services;
using Xunit;

namespace Security.Tests.MidaNo
{
    /// <summary>
    /// Jobs of the library against the AldaNex service stand-in that test.sh starts.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private readonly HostDomain _hostDomain = new HostDomain();
        private readonly IDeviceSignature _device = new DeviceSignature(new DeviceIdentifierMock(), new DeviceEnvironmentMock(), new ProductSignatureMock());

        public ServiceTests()
        {
            // Later HostDomain and HostDomainUrl instances read this shared setting, so every URL
            // used below points at the same subdomain.
            _hostDomain.Subdomain = "aldanexinc";
        }

        public void Dispose()
        {
            // Removes any bearer a sign-in stored, so no test inherits a signed-in state.
            new TokenStore().Remove();
        }

        internal static string GrantToken(string username = "jdoe", string password = "Passw0rd!")
        {
            using (var client = new WebClient())
            {
                // A successful login page carries the grant token in the data-jwt attribute of the
                // token div; a failed one shows only the form and an error, so the match fails and
                // null is returned.
                var page = Encoding.UTF8.GetString(client.UploadValues(new HostDomainUrl().Login, new NameValueCollection { { "username", username }, { "password", password } }));
                var match = Regex.Match(page, "<div id=\"token\" data-jwt=\"([^\"]+)\"");
                return match.Success ? match.Groups[1].Value : null;
            }
        }

        /// <summary>
        /// Keeps what CertManager hands to its installer; Mono's certificate store is read-only here.
        /// </summary>
        private class RecordingInstaller : ICertInstaller
        {
            public CertPackage Package;

            /// <summary>
            /// Saving the token store here matters: after sign-in the tests read the bearer back
            /// through a new TokenStore.
            /// </summary>
            public void Store(CertPackage certPackage, StoreLocation storeLocation, ITokenStore tokenStore = null)
            {
                Package = certPackage;
                tokenStore?.Store();
            }

            public void Remove(StoreLocation storeLocation)
            {
            }
        }

        private RecordingInstaller SignIn()
        {
            var installer = new RecordingInstaller();
            // The service hands out the certificate only for the device identifier the bearer was
            // enrolled with, so enrolment and certificate must use the same device.
            new LoginService(new CertManager(installer), _device).LoginUser(GrantToken(), new TokenStore());
            return installer;
        }

        [Fact]
        public void SignInEnrolsTheDeviceAndImportsTheUsersCertificate()
        {
            var installer = SignIn();

            var bearer = new TokenStore().Retrieve();
            // The expiry endpoint answers for the user behind the bearer, and 3 is the number of
            // days expected for jdoe.
            Assert.Equal(3, new LoginServiceRequest().PasswordExpiryStatus(bearer).days);
            var certificate = installer.Package.MakeCollection(StoreLocation.CurrentUser).Cast<X509Certificate2>().Single();
            // The service names the subject after the user with a fixed suffix, and the package
            // must also hold the private key.
            Assert.Equal("CN=jdoe|AldaNexDesktop", certificate.Subject);
            Assert.True(certificate.HasPrivateKey);
        }

        [Fact]
        public void SignOutRevokesAndRemovesTheToken()
        {
            SignIn();
            var bearer = new TokenStore().Retrieve();

            // Logout revokes the bearer on the service, so the old token now gets 401, which the
            // request raises as a WebException.
            new LoginManager().Logout();

            Assert.False(new LoginManager().IsLoggedIn());
            var revoked = Assert.Throws<WebException>(() => new LoginServiceRequest().PasswordExpiryStatus(bearer));
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)revoked.Response).StatusCode);
        }

        [Fact]
        public void LoginMonitorHandsTheStatusToItsUpdaters()
        {
            SignIn();
            LoginStatusMessage received = null;
            // Keeps the last message the monitor hands out.
            LoginStatusUpdater updater = message => received = message;
            var monitor = new LoginMonitor();
            monitor.AddStatusUpdater(updater);
            try
            {
                Assert.True(monitor.CheckLoginStatus());
            }
            finally
            {
                // Detached in finally so the updater is removed even when the check throws.
                monitor.RemoveStatusUpdater(updater);
            }
            Assert.True(received.loggedIn);
            Assert.True(received.passwordExpiry.statusValid);
            Assert.Equal(3, received.passwordExpiry.days);
        }

        [Fact]
        public void DeviceRegistersAndUnregisters()
        {
            var deviceManager = new DeviceManager(_hostDomain);
            // The service looks the install token up and answers with its subdomain; an unknown
            // token gets 401, raised as a WebException.
            Assert.Equal("aldanexinc", deviceManager.RegisterDevice("install-aldanexinc", _device.getDeviceInfo()));
            Assert.Throws<WebException>(() => deviceManager.RegisterDevice("install-unknown", _device.getDeviceInfo()));

            SignIn();
            var bearer = new TokenStore().Retrieve();
            // Unregistering wipes the device on the service, which revokes the bearer, and also
            // removes the local token.
            deviceManager.UnregisterDevice();

            Assert.False(new TokenStore().IsValid());
            Assert.Throws<WebException>(() => new LoginServiceRequest().PasswordExpiryStatus(bearer));
        }

        /// <summary>
        /// Checks for an update as the tray program does, and returns the package offered to the
        /// status updaters, if any.
        /// </summary>
        private AvailableUpdatePackageResponse CheckForUpdate(PackageManager packageManager)
        {
            AvailableUpdatePackageResponse offered = null;
            UpdateStatusUpdater updater = package => offered = package;
            packageManager.AddStatusUpdater(updater);
            try
            {
                // Runs the whole check, download and save; offered stays null when no package was
                // handed out.
                packageManager.GetUpdatedPackageInformation();
            }
            finally
            {
                packageManager.RemoveStatusUpdater(updater);
            }
            return offered;
        }

        private PackageManager Packages(UpdateSettingsMock settings, IInstallerManager installerManager)
        {
            // Uses the real update service over HTTP on the shared host, with the given settings
            // and installer manager.
            return new PackageManager(_hostDomain, new UpdateNotificationService(_hostDomain, new HttpClient()), _device, settings, installerManager);
        }

        [Fact]
        public void UpdateIsDownloadedSavedAndOffered()
        {
            // Empty, as the tray program's UpdateSettings reads before any download.
            var settings = new UpdateSettingsMock { DownloadedUpdateFileName = "", DownloadedUpdateHash = "" };
            var installers = new InstallerManagerMock { VerificationResult = InstallerVerification.Valid };
            var packageManager = Packages(settings, installers);

            var offered = CheckForUpdate(packageManager);

            Assert.Equal("3.2.2.0", offered.Version);
            Assert.Equal(offered.Version, settings.DownloadedUpdateVersion);
            Assert.Equal(offered.DownloadUrl, settings.DownloadedUpdateUrl);
            // The download endpoint returns the same text for the same file name, so a second
            // fetch must equal the bytes the mock saved under the stored file name.
            Assert.Equal(Encoding.UTF8.GetString(installers.Files[settings.DownloadedUpdateFileName]),
                new HttpClient().GetStringAsync(offered.DownloadUrl).Result);
            Assert.True(packageManager.UpdateAvailable);
        }

        [Fact]
        public void UpdateToAVersionNotAboveTheInstalledOneDoesNothing()
        {
            // The mock offers MidaNo's own version.
            var service = new UpdateNotificationsServiceMock { InstallerBytes = Encoding.UTF8.GetBytes("installer") };
            var settings = new UpdateSettingsMock { DownloadedUpdateFileName = "", DownloadedUpdateHash = "" };
            var installers = new InstallerManagerMock { VerificationResult = InstallerVerification.Valid };

            // With nothing newer, Update saves no file and the settings keep their starting
            // values.
            new PackageManager(_hostDomain, service, _device, settings, installers).Update();

            Assert.Empty(installers.Files);
            Assert.Null(settings.DownloadedUpdateVersion);
            Assert.Equal("", settings.DownloadedUpdateFileName);
        }

        [Fact]
        public void UnsignedInstallerIsRefused()
        {
            var settings = new UpdateSettingsMock();
            // The real InstallerManager checks the signature and the downloaded text has none, so
            // nothing is offered, the file name keeps the mock's initial null and no update is
            // marked available.
            var packageManager = Packages(settings, new InstallerManager());

            Assert.Null(CheckForUpdate(packageManager));
            Assert.Null(settings.DownloadedUpdateFileName);
            Assert.False(packageManager.UpdateAvailable);
        }

        [Fact]
        public void UpdateAnswerThatFailsValidationIsRejected()
        {
            var service = new UpdateNotificationService(_hostDomain, new HttpClient());
            // For product_type "stale" the service sets next_check to the current time instead of
            // a day ahead, and validating that answer throws ResponseInvalidException.
            Assert.Throws<ResponseInvalidException>(() => service.GetUpdatedPackage(new InstalledPackage { Version = "1.0.0.0", ProductType = "stale" }));
        }

        [Fact]
        public void WrongPasswordAtTheLoginPageGivesNoToken()
        {
            // A wrong password gives back the form page with an error and no token div.
            Assert.Null(GrantToken("jdoe", "wrong"));
        }
    }
}
