/*
 * Local Windows account helpers: testing group membership, checking whether an account exists,
 * creating it, finding its UserPrincipal in a machine context, changing its password, expiry and
 * names, and adding it to local groups. exists combines a native check with a directory lookup
 * that runs through sidExists and GetUserPrincipal. Methods that change a UserPrincipal call Save
 * so each change is written back at once. The group methods instead bind the group through a WinNT
 * path and add the user's own path with DirectoryEntry.
 */
using System;
using System.ServiceProcess;
using System.Security.Principal;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;

using pGina.Shared.Types;

namespace pGina.Plugin.EvraZo
{
    using MidaNo;
    using Abstractions.WindowsApi;

    internal class localaccount
    {
        public static bool IsInGroup(UserPrincipal user, String groupname)
        {
            // just look through the groups until u find the first match easiest
            using (PrincipalSearchResult<Principal> groups = user.GetGroups())
            foreach (Principal principal in groups)
            {
                // The group name is matched ignoring case under the invariant culture, and the
                // search stops at the first match; the using block disposes the search result on
                // either return.
                if (principal.Name.Equals(groupname, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        // this is a failsafe
        public static bool sidExists(String username)
        {
            using (PrincipalContext ctx = new PrincipalContext(ContextType.Machine))
            {
                // The machine context lives only for this lookup; the principal is only tested
                // against null, so it is not used after the context is disposed.
                return localaccount.GetUserPrincipal(ctx, username) != null;
            }

        }

        public static bool exists(String username)
        {
            try
            {
                // Both checks must agree for true; if the native call throws a Win32Exception, the
                // answer falls back to the directory lookup alone.
                return pInvokes.UserExists(username) && sidExists(username);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return sidExists(username);
            }
        }

        public static bool create(String username, String pwd)
        {
            return pInvokes.UserADD(username, pwd, "pGina created");
        }

        public static UserPrincipal GetUserPrincipal(PrincipalContext context, String username)
        {

            // A null or empty name returns null without searching, so sidExists reports false for
            // it.
            if (string.IsNullOrEmpty(username)) return null;

            using (PrincipalSearcher searcher = new PrincipalSearcher(new UserPrincipal(context)))
            {
                // Every user in the context is enumerated and its Name compared ignoring case
                // under the current culture, so the cost grows with the number of local users.
                foreach (Principal result in searcher.FindAll())
                {
                    if (result is UserPrincipal up && up.Name.Equals(username, StringComparison.CurrentCultureIgnoreCase))
                        return up;
                }
            }

            return null;
        }
         
        public static void setpassword(UserPrincipal user, String pwd)
        {
            user.SetPassword(pwd);
            user.Save();
        }

        public static void Expire(UserPrincipal user)
        {
            // The password is marked expired and Save persists it, so the user must change it at
            // the next logon.
            user.ExpirePasswordNow();
            user.Save();
        }

        public static void addUserToLocalUsersGroup(UserPrincipal user)
        {
            // currently only supports adding to the standard Users group, this is the group that has most of the privileges of the local users group on the machine
            // adding to the "Users" group means that plugin will be able to add "regular" users but not Administrators
            // to add to another group use the overload that takes the group name as a param
            SecurityIdentifier sidUsers = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            // The group name comes from the well-known SID, so the lookup does not depend on the
            // group's language; "BUILTIN\Users" becomes "Users" in the next step.
            String strUsers = sidUsers.Translate(typeof(NTAccount)).Value;
            String localGroup = strUsers.Contains("\\") ? strUsers.Substring(strUsers.IndexOf("\\") + 1) : strUsers;

            String localGroupPath = "WinNT://" + Environment.MachineName + "/" + localGroup + ",group";
            using (DirectoryEntry localGroupEntry = new DirectoryEntry(localGroupPath))
            {
                if (localGroupEntry == null) {
                    Logger.Error("Unable to locate local users group here: " + localGroupPath);
                    throw new ArgumentException("Unable to locate local users group: " + localGroupPath);
                }

                // The user's ADSI path is passed to the group's Add method, and CommitChanges
                // persists the change.
                String userPath = (user.GetUnderlyingObject() as DirectoryEntry).Path;
                if (String.IsNullOrWhiteSpace(userPath)) {
                    Logger.Error("Unable to get users full path ");
                    throw new ArgumentException("Unable to get users full path");
                }

                localGroupEntry.Invoke("Add", new object[] { userPath });
                localGroupEntry.CommitChanges();
            }
        }

        public static void addUserToLocalUsersGroup(UserPrincipal user, String groupname)
        {
            // groupname goes into the path as given, with no domain prefix removed.
            String localGroupPath = "WinNT://" + Environment.MachineName + "/" + groupname + ",group";
            using (DirectoryEntry localGroupEntry = new DirectoryEntry(localGroupPath))
            {
                if (localGroupEntry == null) {
                    Logger.Error("Unable to locate local " + groupname + " group here: " + localGroupPath);
                    throw new ArgumentException("Unable to locate local " + groupname + " group: " + localGroupPath);
                }

                String userPath = (user.GetUnderlyingObject() as DirectoryEntry).Path;
                if (String.IsNullOrWhiteSpace(userPath)) {
                    Logger.Error("Unable to get users full path ");
                    throw new ArgumentException("Unable to get users full path");
                }

                localGroupEntry.Invoke("Add", new object[] { userPath });
                localGroupEntry.CommitChanges();
            }
        }

        internal static void setnames(UserPrincipal user, String firstname, String lastname)
        {
            // Both names are assigned first, so a single Save writes them together.
            user.GivenName = firstname;
            user.Surname = lastname;
            user.Save();

        }

    }
}
