/*
 * Authenticates Windows logons for pGina against a remote identity service and mirrors each user
 * into a local account. AuthenticateUser calls the service when a network is available; with no
 * network, or on a failure that is not 4xx, it validates against a locally stored encrypted copy
 * of the user's details instead. Either way it tracks an AldaNexUser under the local account name
 * and records an online or offline mode. AuthenticatedUserGateway later reads that user to create
 * or update the local account, and SessionChange installs a certificate as the user only for
 * online logons.
 */
using DirectoryServices = System.DirectoryServices;
using ServiceProcess = System.ServiceProcess;

using Abstractions.WindowsApi;
using pGina.Shared.Types;
using pGina.Shared.Settings;
using MidaNo;
using System;
using pGina.Plugin.EvraZo.PInvoke;
using System.Security.Principal;
using System.Collections.Generic;
using System.Text;
using System.Management;
using System.Security.Cryptography;
using System.IO;
using System.DirectoryServices.AccountManagement;

namespace pGina.Plugin.EvraZo
{
    public class myplug : pGina.Shared.Interfaces.IPluginAuthentication,            // responds to validate user
        pGina.Shared.Interfaces.IPluginBase,                  // meta about plugin
        pGina.Shared.Interfaces.IPluginAuthorization,
        pGina.Shared.Interfaces.IPluginAuthenticationGateway, // specialized authentication after gather/validate... we can create users here cause needed
        pGina.Shared.Interfaces.IPluginChangePassword,        // allow pw change
        pGina.Shared.Interfaces.IPluginEventNotifications,    // SessionChange notifications
        pGina.Shared.Interfaces.IPluginLogoffRequestAddTime
    {
        /// <summary>
        /// Fixed plugin identity that pGina reports and that keys this plugin's settings store, so
        /// changing it detaches all previously stored offline users.
        /// </summary>
        private static readonly Guid m_uuid = new Guid("ED897D1F-824B-4695-95A8-5CE3F7F67C5C");
        /// <summary>
        /// Static, so every instance and the static Settings accessor share the store built by the
        /// most recent constructor call; it is null until a myplug has been constructed.
        /// </summary>
        private static dynamic m_settings = null;

        internal static dynamic Settings
        {
            get { return m_settings; }
        }
        public Guid Uuid
        {
            get { return m_uuid; }
        }

        public string Version
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string Name
        {
            get { return "EvraZo"; }
        }

        public string Description
        {
            get { return "Aldanex windows login replacement"; }
        }

        /// <summary>
        /// Set once pGina asks for more logoff time and never reset here, so it stays true for the
        /// rest of the process.
        /// </summary>
        public static bool IsShuttingDown = false;

        private List<string> _createusererrors = new List<string>() { };
        public myplug() {
            m_settings = new pGinaDynamicSettings(m_uuid);
        }

        public void Starting() {
            Logger.Info("AldaNex credential provider starting: v. " + Version);
        }

        public void Stopping() {
        }


        #region  uiandutilities
        /// <summary>
        /// Builds a one-line dump of the user for debug logs; the password, expiry and session
        /// slots are filled with fixed label strings rather than the real values, and any exception
        /// while reading properties becomes the returned text.
        /// </summary>
        private string PrintUI(UserInformation ui)
        {
            try
            {
                return String.Format("de:[{0}]- dom:[{1}]- em:[{2}]- fullname:[{3}]- oldp:[{4}]- origP:[{5}]- origui:[{6}]- pwd:[{7}]- pwdEx:[{8}]- pwdex2:[{9}]- smbname:[{10}]- smbshare:[{11}]- sessid:[{12}]- uid:[{13}]- 4fn:[{14}]- 4pro[{15}]",
                    ui.Description,
                    ui.Domain,
                    ui.Email,
                    ui.Fullname,
                    "ui.oldPassword",
                    "ui.OriginalPassword",
                    ui.OriginalUsername,
                    "ui.Password",
                    "PasswordEXP",
                    "PasswordEXPcntr",
                    ui.pgSMB_Filename,
                    ui.pgSMB_SMBshare,
                    "SessionID",
                    ui.Username,
                    ui.usri4_full_name,
                    ui.usri4_profile);
            }
            catch (Exception ex) { return ex.Message; }
        }
        #endregion  uiandutilities

        // counts matches among local accounts not created by pGina:
        // adds 1 when the user name matches, 2 when the email name matches
        public int CheckUser(string userName, string emailName)
        {
            // Each local account adds to the total, so the result is a sum over all accounts
            // rather than a flag.
            int returnvalue = 0;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("Win32_UserAccount"));
           
            // WMI's Win32_UserAccount query enumerates every user account the machine knows about,
            // and each one is checked.
            foreach (ManagementObject userAccount in searcher.Get())
            {
                Logger.InfoFormat("USERS: Username : {0}", userAccount["Name"]);
                string username = (string)userAccount["Name"];
                string description = (string)userAccount["Description"];

                // do not suggest change pw on pgina created accounts! That is for normal accounts!
                if ((string.IsNullOrEmpty(description)) || (!description.Equals("pGina created")))
                {
                    // Because of the else, an account matching both names adds only 1. For
                    // example, one account named userName plus another named emailName gives 1 + 2
                    // = 3.
                    if (username.Equals(userName)) { returnvalue += 1; }
                    else if (username.Equals(emailName)) { returnvalue += 2; }
                }
            }
            return returnvalue;
        }

        /// <summary>
        /// Entry point for credential checking. It stores the mode and start time as tracked
        /// properties, then chooses between the service and the offline cache. On success, userInfo
        /// is rewritten in place to the local account name, display name and OTP-free password that
        /// later plugin stages rely on.
        /// </summary>
        public BooleanResult AuthenticateUser(SessionProperties properties)
        {
            UserInformation userInfo = properties.GetTrackedSingle<UserInformation>();
            try
            {
                // mode tells us later if we can expect a certificate at all
                properties.AddTracked<string>("mode", mode_ONLINE);
                // The mode is first set to online and overwritten with offline on each fallback
                // path, so SessionChange later sees the path that was actually taken.
                properties.AddTracked<DateTime>("logstart", DateTime.Now);
                DeviceEnvironment denv = new DeviceEnvironment();

                if (!denv.IsNetworkAvailable())
                {
                    Logger.Info("No network available - doing offline authentication.");
                    properties.AddTracked<string>("mode", mode_OFFLINE);
                    return processOfflineAuthentication(properties, userInfo);
                }
                else
                {
                    IHostDomain hostdomain = new HostDomain();

                    Logger.InfoFormat("Authenticating user {0} for subdomain {1}", userInfo.Username, hostdomain.Subdomain);

                    // The service reply is raw text; UserAuthResponse.Parse turns it into an
                    // AldaNexUser carrying validity, the error code and the OTP settings.
                    string rawresponse = new AuthService().Authenticate(userInfo.Username, userInfo.Password, hostdomain);
                    AldaNexUser response = UserAuthResponse.Parse(rawresponse, userInfo.Username, userInfo.Password);

                    Logger.InfoFormat("WinSamName: {0}, isValid: {1}", response.WinSamName, response.Valid);

                    if (response.Valid)
                    {
                        if (response.OTPRequired)
                        {
                            // When an OTP is required, the typed password ends with the OTP
                            // digits. Only the remaining prefix is kept, and it becomes the local
                            // account password.
                            response.Password = AldaNexUserUtils.PasswordSansOTP(response.Password, response.OTPDigits);
                        }
                    }
                    else
                    {
                        // 4xx means a validation issue - return
                        if ((response.invalidCode >= 400) && (response.invalidCode < 500))
                        {
                            // A 401 shows the generic invalid-credentials message, while other 4xx
                            // codes show the service's own reason. For example, 403 returns
                            // invalidReason, while 503 falls through to offline authentication.
                            return new BooleanResult
                            {
                                Success = false,
                                Message = (response.invalidCode == 401) ? Properties.Messages.InvalidCredentials : response.invalidReason
                            };
                        }
                        // not a validation issue assume that we are offline
                        properties.AddTracked<string>("mode", mode_OFFLINE);
                        return processOfflineAuthentication(properties, userInfo);
                    }

                    // convert the account name - ready for local account creation.
                    string username = AldaNexUserUtils.MakeValidAccountName(response.WinSamName);
                    Logger.Info(String.Format("AldaNex username: {0} local account name {1}", userInfo.Username, username));

                    // Later stages find the tracked AldaNexUser by userInfo.Username, so these
                    // assignments must happen before processOnlineAuthentication tracks it.
                    userInfo.Username = username;
                    userInfo.Fullname = response.WinSamName;
                    userInfo.Password = response.Password;

                    BooleanResult bresp = processOnlineAuthentication(properties, userInfo, ref response);
                    // When the domain typed at logon differs from the machine's joined domain, or
                    // the lookup fails, the domain becomes the machine name so that the account is
                    // treated as local.
                    if (!UserDomainMatchJoinedDomain(userInfo))
                        userInfo.Domain = Environment.MachineName;

                    Logger.Debug(String.Format("Authentication complete\r\n[{0}]\r\n[{1}]\r\n", PrintUI(userInfo), response.ToString()));
                    return bresp;
                }
            }
            catch (Exception u)
            {
                Logger.Error(u.Message);
                // Any exception from the network check, service call or parsing ends in this
                // generic failure rather than an offline attempt.
                return new BooleanResult() { Success = false, Message = Properties.Messages.IdentityServiceErrorMessage}; // Identity service threw an unexpected error
            }
        }

        /// <summary>
        /// Offline path: it loads the cached user details, switches userInfo to the cached local
        /// account name, tracks the user for the gateway stage, and then has Windows itself check
        /// the typed password against that local account.
        /// </summary>
        private BooleanResult processOfflineAuthentication(SessionProperties properties, UserInformation userInfo)
        {
            try
            {
                Logger.Info("Processing offline authentication for user " + userInfo.Fullname);
                // restoreOfflineUser never throws; when nothing is cached it returns an empty
                // user, so the local logon check below is what rejects the attempt.
                AldaNexUser user = restoreOfflineUser(userInfo);

                // stuff the user name she needs
                userInfo.Username = user.LocalAccountName;
                userInfo.Fullname = user.WinSamName;

                properties.AddTracked<AldaNexUser>(userInfo.Username, user);

                // The password is not compared against the cache. It is checked by ValidateUser
                // against the existing local account, whose password was set on the last online
                // logon.
                return offlineValidateUser(userInfo);
            }
            catch (Exception loe)
            {
                Logger.Error("processOfflineAuthentication: " + loe.Message);
                return new BooleanResult() { Success = false, Message = Properties.Messages.InvalidCredentials };
            }
        }

        /// <summary>
        /// Success mirrors only the result of pInvokes.ValidateUser; the initial true is always
        /// overwritten.
        /// </summary>
        private BooleanResult offlineValidateUser(UserInformation userInfo)
        {
            BooleanResult br = new BooleanResult() { Success = true, Message = "" };

            br.Success = pInvokes.ValidateUser(userInfo.Username, userInfo.Domain, userInfo.Password);
            if (!br.Success)
                br.Message = Properties.Messages.InvalidCredentials;

            return br;
        }
        /// <summary>
        /// Caches the user's identity fields, but not the password, in encrypted plugin settings so
        /// a later offline logon can map the typed name to the local account.
        /// </summary>
        private void storeOfflineUser(AldaNexUser u, UserInformation userInfo)
        {
            // Eight fields are joined with the _offtoken separator in a fixed order: Domain,
            // Email, FirstName, Id, LastName, samAccountName, WinSamName, local account name.
            // restoreOfflineUser reads them back by position, so the two must change together.
            string storeme = string.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7}{0}{8}", _offtoken, u.Domain, u.Email, u.FirstName, u.Id, u.LastName, u.samAccountName, u.WinSamName, userInfo.Username);
            // The setting name is the uppercase hex SHA-256 of the prefix plus the user Id, which
            // gives a 64-character key.
            string ukey = SHA256(_offlineUserKey + u.Id);

            m_settings.SetEncryptedSetting(ukey, storeme);
        }
        private AldaNexUser restoreOfflineUser(UserInformation userInfo)
        {
            try
            {
                string whichuser = SHA256(_offlineUserKey + userInfo.Username);
                var v = m_settings.GetEncryptedSetting(whichuser);
                // Splitting on the separator yields the fields in storage order at indexes 0 to 7;
                // any field that itself contains the separator would shift every later index.
                string[] j = ((string)v).Split(new string[] { _offtoken }, StringSplitOptions.None);

                return new AldaNexUser
                {
                    Domain = j[0],
                    Email = j[1],
                    FirstName = j[2],
                    Id = j[3],
                    LastName = j[4],
                    samAccountName = j[5],
                    WinSamName = j[6],
                    LocalAccountName = j[7],
                    Password = userInfo.Password
                };
            }
            catch (Exception ro)
            {
                Logger.Info("restoreOfflineUser" + ro.ToString());
                // On any failure, such as a missing setting or too few fields, it logs and returns
                // a blank user instead of throwing.
                return new AldaNexUser();
            }
        }

        /// <summary>
        /// Treats a valid reply, or code 1256, as success. It tracks the user for the gateway,
        /// turns off CREDUI and refreshes the offline cache; other codes become failures with
        /// user-facing messages.
        /// </summary>
        private BooleanResult processOnlineAuthentication(SessionProperties properties, UserInformation userInfo, ref AldaNexUser aldaNexUser)
        {
            // 1256 is when login honks back that the user is already logged in somewhere
            // we let authNuserGateway complete the process
            if (aldaNexUser.Valid || (aldaNexUser.invalidCode == 1256))
            {
                // SingleUserOK always returns true, so this binding-error branch is never taken.
                if (!SingleUserOK(properties))
                {
                    return new BooleanResult()
                    {
                        Message = Properties.Messages.DeviceUserBindingErrorMessage,
                        Success = false
                    };
                }

                Logger.InfoFormat("Successfully authenticated user: {0}", userInfo.Fullname);
                // Keyed by the local account name set in AuthenticateUser;
                // AuthenticatedUserGateway and SessionChange retrieve it with the same key.
                properties.AddTracked<AldaNexUser>(userInfo.Username, aldaNexUser);
                properties.CREDUI = false;
                // Each successful online logon rewrites the offline cache, so offline data
                // reflects the latest service reply.
                storeOfflineUser(aldaNexUser, userInfo);
                return new BooleanResult() { Success = true };
            }
            else
            {
                // Code -2 shows the generic identity-service error; any other code is formatted
                // into the access-denied message together with its reason.
                if (aldaNexUser.invalidCode == -2) // code from rest call indicating net disable
                {
                    return new BooleanResult()
                    {
                        Success = false,
                        Message = Properties.Messages.IdentityServiceErrorMessage
                    };
                }
                else
                {
                    return new BooleanResult()
                    {
                        Success = false,
                        Message = string.Format(Properties.Messages.AccessDeniedErrorMessage, aldaNexUser.invalidReason, aldaNexUser.invalidCode)
                    };
                }
                    
            }
        }

        /// <summary>
        /// Runs the certificate install and token storage in the user's context using the session
        /// token from the online reply. Failures are only logged, so a missing certificate never
        /// blocks the logon.
        /// </summary>
        private void AcquireAndStoreCert(AldaNexUser aldaNexUser, UserInformation pGinaUser, int sessid)
        {

            /* //////////////////////////////////////////////////////////////////////
             I run this code as the user, since the windows crypto token doesn't 
             work when run as LOCAL SYSTEM.
             */

            try
            {
                Logger.Info("AcquireAndStoreCert: Start");
                CertManager cm = new CertManager(new CertInstallerAsUser(pGinaUser, aldaNexUser));
                ITokenStore ts = new TokenStoreAsUser();
                new LoginService(cm, null).LoginUser(aldaNexUser.sessiontoken, ts);
                Logger.Info("AcquireAndStoreCert: End");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        /*
       //////////////////////////////////////////////////////////////////////
       Create (or just update) local user 
       */
        public BooleanResult AuthenticatedUserGateway(SessionProperties properties)
        {
            try
            {

                UserInformation userInfo = properties.GetTrackedSingle<UserInformation>();
                AldaNexUser aldaNexUser = properties.GetTrackedObject(userInfo.Username) as AldaNexUser;
                Logger.Info("AuthenticatedUserGateway: WinSamName: " + aldaNexUser?.WinSamName);

                Logger.Debug(String.Format("AuthenticatedUserGateway START, properties null? [{0}]\r\n\t{1}\r\n\t{2}\r\n\r\n", aldaNexUser == null, PrintUI(userInfo), aldaNexUser?.ToString()));
                // the userInfo.Username is set by this plugin to be the local account name.
                try
                {
                    // A local account is created or updated only for machine-local logons or when
                    // the domain does not match the joined domain; domain users are passed through
                    // unchanged.
                    if (userInfo.Domain.Equals(Environment.MachineName, StringComparison.InvariantCultureIgnoreCase) || !UserDomainMatchJoinedDomain(userInfo))
                    {
                        // CreateOrUpdateLocalUser rethrows its errors, which the inner catch turns
                        // into a failed result carrying the exception message.
                        BooleanResult rslt = CreateOrUpdateLocalUser(aldaNexUser, userInfo);
                        if (!rslt.Success)
                            return rslt;
                    }
                    // Tracking the user again after account creation keeps the SID written into
                    // localSid visible to later stages.
                    properties.AddTracked<AldaNexUser>(userInfo.Username, aldaNexUser);
                    return new BooleanResult() { Success = true };
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                    return new BooleanResult() { Message = ex.Message, Success = false };
                }
            }
            catch (Exception outer)
            {
                Logger.Error(outer.ToString());
                return new BooleanResult() { Message = outer.Message, Success = false };
            }
        }

        /// <summary>
        /// Every user that reached this stage is authorized; no checks are made here.
        /// </summary>
        public BooleanResult AuthorizeUser(SessionProperties properties)
        {
            return new BooleanResult() { Success = true };
        }

        /// <summary>
        /// Always reports failure with "not implemented", so password changes through pGina never
        /// succeed for this plugin.
        /// </summary>
        public BooleanResult ChangePassword(SessionProperties properties, ChangePasswordPluginActivityInfo pluginInfo)
        {
            try
            {


                BooleanResult bn = new BooleanResult();
                bn.Success = false;
                bn.Message = "not implemented";
                return bn;
            }
            catch (Exception x)
            {
                return new BooleanResult() { Success = false, Message = x.Message };
            }
        }

        /*************************************************************/
        // so far we don't support any specific username changes
        /*************************************************************/
        public bool LoginUserRequest(string username)
        {
            return false;
        }

        /// <summary>
        /// Only logon and console-connect events do work; logoff and all other reasons are ignored.
        /// </summary>
        public void SessionChange(int SessionId, ServiceProcess.SessionChangeReason Reason, SessionProperties properties)
        {
            try
            {
                Logger.InfoFormat("\tSessionChange: [{0}]  [{1}]", Reason.ToString(), properties == null);

                // Without session properties there is no tracked user or mode to act on, so
                // nothing else runs.
                if (properties == null)
                    return;

                switch (Reason)
                {
                    // on logon we install the certificate as the user when authenticated online
                    case ServiceProcess.SessionChangeReason.ConsoleConnect:
                    case ServiceProcess.SessionChangeReason.SessionLogon:
                    {
                            UserInformation userInfo = properties.GetTrackedSingle<UserInformation>();
                            AldaNexUser aldaNexUser = properties.GetTrackedObject(userInfo.Username) as AldaNexUser;
                            // Only online sessions get a certificate; a user restored offline
                            // carries no session token to log in with.
                            if (string.Equals(properties.GetTrackedObject("mode").ToString(), mode_ONLINE))
                                AcquireAndStoreCert(aldaNexUser, userInfo, SessionId);

                            break;
                        }
                    case ServiceProcess.SessionChangeReason.SessionLogoff:
                    {
                            break;
                        }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error("SessionChange: " + ex.ToString());
            }
        }
        /// <summary>
        /// Records that shutdown is under way and returns false so that no extra time is requested.
        /// </summary>
        public bool LogoffRequestAddTime()
        {
            Logger.Info("LogoffRequestAddTime");
            IsShuttingDown = true;
            return false; // pretend we didn't even pay attention to the event
        }
        #region Helpers

        private bool SingleUserOK(SessionProperties properties)
        {
            return true;
        }

        private void expirepassword(AldaNexUser u)
        {
            using (PrincipalContext ctx = new PrincipalContext(ContextType.Machine))
            {
                bool exists = localaccount.exists(u.WinSamName);
                Logger.Info("In exp 1");
                if (exists)
                {
                    Logger.Info("In exp 2");
                    using (UserPrincipal user = localaccount.GetUserPrincipal(ctx, u.WinSamName))
                    {
                        Logger.Info("In exp 3");
                        localaccount.Expire(user);
                        Logger.Info("In exp 4");
                    }
                }
            }
            Logger.Info("In exp 5");
        }

        /*
          ***************************************************************
            Create local user or just update attributes if the user exists.
            Set SID values back into session properties since various PAM modules
            need them.
        ***************************************************************
        */
        private BooleanResult CreateOrUpdateLocalUser(AldaNexUser aldaNexUser, pGina.Shared.Types.UserInformation userInfo)
        {
            // Makes sure a local account named userInfo.Username exists with the service password.
            // It then copies the account's SID into userInfo and the AldaNexUser and sets the
            // display name. Errors are logged and rethrown.
            Logger.Info($"CreateOrUpdateLocalUser: Start Username: [{userInfo.Username}] Fullname: [{userInfo.Fullname}]");
            try
            {
                bool exists = localaccount.exists(userInfo.Username);

                Logger.InfoFormat("Local account exists: {0}", exists);
                if (!exists)
                {
                    // The new account gets the password from the service reply, which is the
                    // OTP-stripped password in the online case.
                    localaccount.create(userInfo.Username, aldaNexUser.Password);
                    // Existence is checked again because creation is judged by its result, not by
                    // whether create returned normally.
                    if (localaccount.exists(userInfo.Username))
                    {
                        Logger.InfoFormat("Created local user account for [{0}]", userInfo.Username);
                    }
                    else
                    {
                        Logger.InfoFormat("Error creating local account for username {0}", userInfo.Username);
                        return new BooleanResult() { Message = "Error creating local account", Success = false };
                    }
                }

                using (PrincipalContext ctx = new PrincipalContext(ContextType.Machine))
                using (UserPrincipal user = localaccount.GetUserPrincipal(ctx, userInfo.Username))
                {
                    Logger.Info($"user.Sid: {user.Sid}");
                    // The SID is written back into the session's user information and the
                    // AldaNexUser so that later stages can use it.
                    userInfo.SID = user.Sid;
                    aldaNexUser.localSid = user.Sid.Value;

                    user.DisplayName = aldaNexUser.WinSamName;
                    user.Save();
                    Logger.InfoFormat("Setting display name to WinSamName: {0}", aldaNexUser.WinSamName);
                    // New accounts are added to the local Users group; existing accounts instead
                    // have their password reset so the local password follows the current service
                    // password, which is what offline validation checks.
                    if (!exists)
                    {
                        localaccount.addUserToLocalUsersGroup(user);
                    }
                    else
                    {
                        localaccount.setpassword(user, aldaNexUser.Password);
                    }
                }
                return new BooleanResult() { Success = true };
            }
            catch (Exception ex)
            {
                Logger.Error("CreateOrUpdateLocalUser: " + ex.Message);
                throw;
            }
        }
        #endregion Helpers
        #region helpertwo
        /// <summary>
        /// Returns the SHA-256 of the UTF-8 bytes as 64 uppercase hex characters. The format is
        /// part of the offline setting key, so changing it would orphan stored users.
        /// </summary>
        private string SHA256(string input)
        {
            byte[] convertedtoBytes = Encoding.UTF8.GetBytes(input);

            using (var sha256 = new SHA256CryptoServiceProvider())
            {
                byte[] hash = sha256.ComputeHash(convertedtoBytes);
                string stringhash = "";
                foreach (var b in hash)
                {
                    stringhash += b.ToString("X2");
                }
                return stringhash;
            }
        }
        private static string SHA1HashStringForUTF8String(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return "invalid token found, try to find by ip";
            }
            var bytes = Encoding.UTF8.GetBytes(s);
            return HexStringFromBytes(SHA1.Create().ComputeHash(bytes));
        }
        static string HexStringFromBytes(byte[] bytes)
        {
            var sb = new StringBuilder();
            foreach (var b in bytes)
            {
                var hex = b.ToString("x2");
                sb.Append(hex);
            }
            return sb.ToString();
        }
        #endregion helpertwo

        /// <summary>
        /// Compares the logon domain with the machine's domain membership without regard to case;
        /// any exception, including a null domain, yields false, which callers treat as a local
        /// account.
        /// </summary>
        private bool UserDomainMatchJoinedDomain(UserInformation userInfo)
        {
            try
            {
               string md = pInvokes.GetMachineDomainMembershipEX();
                Logger.DebugFormat("User Domain vs Machinedomain: ud [{0}]   md [{1}]", userInfo.Domain, md);
                return userInfo.Domain.Equals(md, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception xn)
            {
                Logger.Error(xn.ToString());
            }
            return false;
        }

        #region confconsts
        /// <summary>
        /// These mode strings are stored under the tracked "mode" key and compared in
        /// SessionChange.
        /// </summary>
        const string mode_ONLINE = "online"; // authenticated against the identity service
        const string mode_OFFLINE = "offline"; // authenticated from the locally stored user (identity service unavailable)

        /// <summary>
        /// Separates the fields of the cached offline user record; it must never change once users
        /// are cached.
        /// </summary>
        const string _offtoken = "!@#)(*";
        const string _userKey = "myaldanexiod";
        const string _pwdSansOtpKey = "myaldanexpwdsansotp";
        const string _offlineUserKey = "myofflineuser";
        #endregion confconsts
    }

    public static class AldaNexUserUtils
    {
        /// <summary>
        /// Turns a service account name into a local account name. Characters from the prohibited
        /// list become periods, leading periods and dashes are trimmed, the result is clipped to 20
        /// characters, and trailing periods and dashes are trimmed. For example, "-ann@corp"
        /// becomes "-ann.corp" and then "ann.corp".
        /// </summary>
        public static string MakeValidAccountName(string name)
        {
            // Null, empty or whitespace-only input yields an empty string rather than an
            // exception.
            if (string.IsNullOrWhiteSpace(name))
                return String.Empty;

            char[] translateToPeriod = {
                '@', '\\', '/', '[', ']', ':', '|', '>', '<', '+', '=', ';', ',', '?', '*', '%'
            };

            char[] stripfromstartandend = { '.', '-' };

            char period = '.';
            // Other characters, including spaces, pass through unchanged.
            StringBuilder result = new StringBuilder(name);

            //  Change prohibited characters to period.
            HashSet<char> prohibited = new HashSet<char>(translateToPeriod);

            for (int i = 0; i < result.Length; i++)
            {
                if (prohibited.Contains(result[i]))
                    result[i] = period;
            }

            // Remove any period or dash characters from start
            //  of the name.
            var r = result.ToString().TrimStart(stripfromstartandend);

            //  Clip to 20 characters.
            int clipLength = Math.Min(r.Length, 20);

            // Remove any period or dash characters from end
            //  of the name.
            return r.Substring(0, clipLength).TrimEnd(stripfromstartandend);
        }

        /// <summary>
        /// Removes the last otpLength characters, for example "secret123456" with 6 becomes
        /// "secret". The password is left unchanged when otpLength is zero or negative, when the
        /// password is empty, or when the password is not longer than otpLength.
        /// </summary>
        public static string PasswordSansOTP(string password, int otpLength)
        {
            string ret = password;

            // Remove OTP from login password.
            if (otpLength > 0 && !String.IsNullOrEmpty(password) && password.Length > otpLength)
                ret = password.Substring(0, password.Length - otpLength);

            return ret;
        }
    }
}
