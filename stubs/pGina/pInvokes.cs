// Stand-in for Abstractions.WindowsApi.pInvokes: local accounts, over a list of the stand-in's own, on a machine in no domain.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Abstractions.WindowsApi
{
    /// <summary>
    /// The local accounts are lines "name TAB SHA-256 of the password" in
    /// ApplicationData\pGina\LocalAccounts.txt, so they last across processes.
    /// </summary>
    public static class pInvokes
    {
        public static readonly string AccountsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "pGina", "LocalAccounts.txt");

        public static bool UserExists(string username)
        {
            return Accounts().Any(a => a[0].Equals(username, StringComparison.OrdinalIgnoreCase));
        }

        public static bool UserADD(string username, string password, string comment)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(AccountsFile));
            File.AppendAllLines(AccountsFile, new[] { username + "\t" + Hash(password) });
            return true;
        }

        /// <summary>
        /// A local account's password; the domain must be empty or this machine's name.
        /// </summary>
        public static bool ValidateUser(string username, string domain, string password)
        {
            if (!string.IsNullOrEmpty(domain) && !domain.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return false;
            return Accounts().Any(a => a[0].Equals(username, StringComparison.OrdinalIgnoreCase) && a[1] == Hash(password));
        }

        // This machine is in no domain.
        public static string GetMachineDomainMembershipEX()
        {
            return null;
        }

        private static string[][] Accounts()
        {
            return File.Exists(AccountsFile) ? File.ReadAllLines(AccountsFile).Select(l => l.Split('\t')).ToArray() : new string[0][];
        }

        private static string Hash(string password)
        {
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""))).Replace("-", "");
            }
        }
    }
}
