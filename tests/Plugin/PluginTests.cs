/*
 * Tests drive the plug-in's AuthenticateUser through whole logons, both online and with the
 * service unreachable, and check the user information and tracked session object it leaves behind.
 * The field initializers snapshot the accounts file, whether the settings key exists, and the data
 * center. The constructor then clears the accounts file, and Dispose puts all three back so tests
 * don't leak state into each other. Offline tests first log on online, so that the plug-in has a
 * stored record before GoOffline cuts the service.
 */
using System;
using System.IO;
using Abstractions.WindowsApi;
using Microsoft.Win32;
using MidaNo;
using Newtonsoft.Json;
using pGina.Plugin.EvraZo;
using pGina.Shared.Types;
using Xunit;

namespace Security.Tests.Plugin
{
    // Logons through the plug-in against the AldaNex service stand-in. Each test starts with no
    // local accounts; the accounts, the plug-in's settings and the data center are put back after.
    public class PluginTests : IDisposable
    {
        private const string SettingsKey = @"SOFTWARE\pGina3\Plugins\{ed897d1f-824b-4695-95a8-5ce3f7f67c5c}";
        private const string InvalidCredentials = "The user name or password is incorrect.";
        /// <summary>
        /// Field initializers run before the constructor body, so this copy is taken before the
        /// file is deleted.
        /// </summary>
        private readonly string _accounts = File.Exists(pInvokes.AccountsFile) ? File.ReadAllText(pInvokes.AccountsFile) : null;
        private readonly bool _hadSettings = Registry.LocalMachine.OpenSubKey(SettingsKey) != null;
        private readonly string _dataCenter = new HostDomain().DataCenter;

        public PluginTests()
        {
            File.Delete(pInvokes.AccountsFile);
        }

        public void Dispose()
        {
            new HostDomain().DataCenter = _dataCenter;
            if (_accounts == null)
                File.Delete(pInvokes.AccountsFile);
            else
                File.WriteAllText(pInvokes.AccountsFile, _accounts);
            // The key is removed only if the test run created it. The false argument stops a
            // missing key from throwing.
            if (!_hadSettings)
                Registry.LocalMachine.DeleteSubKeyTree(SettingsKey, false);
        }

        private static (BooleanResult result, UserInformation user, SessionProperties properties) Logon(string username, string password)
        {
            // The domain starts empty. The online test expects the plug-in to replace it with the
            // machine name.
            var user = new UserInformation { Username = username, Password = password, Domain = "" };
            var properties = new SessionProperties();
            // The plug-in works on the tracked user, and tests later fetch the object it tracks by
            // account name.
            properties.AddTrackedSingle(user);
            return (new myplug().AuthenticateUser(properties), user, properties);
        }

        // The service can't be reached: its data center's name doesn't resolve.
        private static void GoOffline()
        {
            new HostDomain().DataCenter = "offline";
            var answer = new AuthService().Authenticate("jdoe", "Passw0rd!", new HostDomain());
            // Status code -1 confirms the service really failed. Without this check, an offline
            // test could pass through the online path.
            Assert.Equal(-1, JsonConvert.DeserializeObject<ResponseResult>(answer).Status.Code);
        }

        [Fact]
        public void OnlineLogonSignsTheUserIn()
        {
            var (result, user, properties) = Logon("jdoe", "Passw0rd!");

            Assert.True(result.Success, result.Message);
            Assert.Equal("jdoe", user.Username);
            Assert.Equal(Environment.MachineName, user.Domain);
            var aldaNexUser = (AldaNexUser)properties.GetTrackedObject("jdoe");
            Assert.Equal("jdoe", aldaNexUser.WinSamName);
            Assert.NotEmpty(aldaNexUser.sessiontoken);
            Assert.False(properties.CREDUI);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var (result, _, _) = Logon("jdoe", "wrong");

            Assert.False(result.Success);
            Assert.Equal(InvalidCredentials, result.Message);
        }

        [Fact]
        public void OfflineLogonUsesTheStoredRecordAndTheLocalAccount()
        {
            // The login name used online differs from the directory account name.
            Assert.True(Logon("mlopez", "L0pez!pw").result.Success);
            // The local account is created under the directory name, so the offline logon must map
            // the login name to it through the stored record.
            pInvokes.UserADD("maria.lopez", "L0pez!pw", "pGina created");
            GoOffline();

            var (result, user, properties) = Logon("mlopez", "L0pez!pw");

            Assert.True(result.Success, result.Message);
            Assert.Equal("maria.lopez", user.Username);
            Assert.Equal("maria.lopez", ((AldaNexUser)properties.GetTrackedObject("maria.lopez")).WinSamName);
        }

        [Fact]
        public void OfflineLogonWithoutTheLocalAccountIsRefused()
        {
            Assert.True(Logon("jdoe", "Passw0rd!").result.Success);
            GoOffline();

            // No local account exists here, so the offline path gives the same refusal as a wrong
            // password and leaves the username as typed.
            var (result, user, _) = Logon("jdoe", "Passw0rd!");

            Assert.False(result.Success);
            Assert.Equal(InvalidCredentials, result.Message);
            Assert.Equal("jdoe", user.Username);
        }

        [Fact]
        public void OtpDigitsAreCutFromThePassword()
        {
            // The trailing six digits are treated as the OTP and removed, leaving the first seven
            // characters as the password.
            var (result, user, properties) = Logon("asmith", "S3cret!123456");

            Assert.True(result.Success, result.Message);
            Assert.Equal("S3cret!", user.Password);
            Assert.True(((AldaNexUser)properties.GetTrackedObject("asmith")).OTPRequired);
        }

        [Fact]
        public void AccountNamesFollowTheLocalAccountRules()
        {
            // '@', '/' and '*' become '.', and leading or trailing '-' and '.' are trimmed. In the
            // third case, cutting to 20 characters leaves a trailing '.', which is then trimmed to
            // give 19 characters.
            Assert.Equal("john.doe.example.com", AldaNexUserUtils.MakeValidAccountName("john@doe/example.com"));
            Assert.Equal("john.doe", AldaNexUserUtils.MakeValidAccountName("-.john*doe.-"));
            Assert.Equal("abcdefghijklmnopqrs", AldaNexUserUtils.MakeValidAccountName("abcdefghijklmnopqrs.tuvwxyz"));
            Assert.Equal("", AldaNexUserUtils.MakeValidAccountName("  "));
        }
    }
}
