/*
 * Runs the library end to end. It points the host settings at a subdomain, gets a grant token by
 * posting the login form, signs in with mock device details, prints one login status message,
 * queries for an update and signs out. Each service call runs through Step, so a failure is
 * printed and the run continues. Only a missing grant token ends the run early, with exit code 1.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using IxroRel;
using MidaNo;
using MidaNo.Device.Package;
using MidaNo.Mocks;
using MidaNo.Services;
using Newtonsoft.Json;

namespace MidaNoExample
{
    /// <summary>
    /// Signs a user in and out through MidaNo against the AldaNex service, and checks for an update.
    /// Usage: MidaNoExample.exe [username] [password]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var username = args.Length > 0 ? args[0] : "jdoe";
            var password = args.Length > 1 ? args[1] : "Passw0rd!";

            // The library's log goes to the console.
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(Logger).Assembly));
            // Setting Subdomain writes a machine-wide registry value, so it stays in effect for
            // later runs and for other programs.
            var hostDomain = new HostDomain();
            hostDomain.Subdomain = "aldanexinc";
            Console.WriteLine($"Service: {hostDomain.Dsl}, web pages: {hostDomain.Host}");

            // Errors from the login request itself, such as an HTTP failure, are not caught here
            // and end the program.
            var grantToken = GetGrantToken(new HostDomainUrl().Login, username, password);
            Console.WriteLine($"Grant token from the login page: {grantToken ?? "none (wrong username or password)"}");
            if (grantToken == null)
            {
                return 1;
            }

            // The same DeviceSignature, built from a mock identifier, environment and product
            // signature, is used for both sign-in and the update query.
            var deviceSignature = new DeviceSignature(new DeviceIdentifierMock(), new DeviceEnvironmentMock(), new ProductSignatureMock());
            Step("Sign-in", () => new LoginService(new CertManager(), deviceSignature).LoginUser(grantToken, new TokenStore()));
            Console.WriteLine($"Signed in: {new LoginManager().IsLoggedIn()}");

            ILoginMonitor loginMonitor = new LoginMonitor();
            LoginStatusUpdater print = message => Console.WriteLine("Status: " + JsonConvert.SerializeObject(message));
            // The updater is removed right after the single check, so only that one message is
            // printed.
            loginMonitor.AddStatusUpdater(print);
            loginMonitor.CheckLoginStatus();
            loginMonitor.RemoveStatusUpdater(print);

            var updateSettings = new UpdateSettingsMock();
            var packageManager = new PackageManager(hostDomain, new UpdateNotificationService(hostDomain, new HttpClient()),
                deviceSignature, updateSettings, new InstallerManager());
            UpdateStatusUpdater offered = package => Console.WriteLine($"Update offered: {package.Name} {package.Version}");
            packageManager.AddStatusUpdater(offered);
            packageManager.GetUpdatedPackageInformation();
            packageManager.RemoveStatusUpdater(offered);
            Console.WriteLine($"Update downloaded: {updateSettings.DownloadedUpdateVersion ?? "none"}");

            Step("Sign-out", () => new LoginManager().Logout());
            Console.WriteLine($"Signed in: {new LoginManager().IsLoggedIn()}");
            return 0;
        }

        /// <summary>
        /// Posts the login form and reads the grant token from the page's token element.
        /// </summary>
        private static string GetGrantToken(string loginUrl, string username, string password)
        {
            using (var client = new WebClient())
            {
                // UploadValues sends the two pairs as a form POST, and the reply is read as UTF-8.
                var page = Encoding.UTF8.GetString(client.UploadValues(loginUrl, new NameValueCollection { { "username", username }, { "password", password } }));
                // The attribute must follow the id in exactly this form; the captured value of the
                // first match is the token.
                var match = Regex.Match(page, "<div id=\"token\" data-jwt=\"([^\"]+)\"");
                return match.Success ? match.Groups[1].Value : null;
            }
        }

        private static void Step(string name, Action action)
        {
            try
            {
                action();
                Console.WriteLine($"{name}: done");
            }
            catch (Exception ex)
            {
                // Only the exception type name and message are printed; the stack trace is
                // dropped.
                Console.WriteLine($"{name}: stopped: {ex.GetType().Name}: {ex.Message}");
            }
        }
    }
}
