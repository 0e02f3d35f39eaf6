/*
 * Keeps the bearer token in the current user's registry hive, encrypted for that user. AssignToken
 * only sets the in-memory value and Store writes it, while Retrieve and IsValid always read the
 * registry rather than the field.
 */
using System.Security.Cryptography;
using System.Security.Principal;
using Microsoft.Win32;
using MidaNo.Security;

namespace MidaNo
{
    /// <summary>
    /// The current user's bearer token, protected, in HKCU\SOFTWARE\AldaNex value "Bearer".
    /// </summary>
    public class TokenStore : ITokenStore
    {
        private const string KeyPath = @"SOFTWARE\AldaNex";
        private const string ValueName = "Bearer";
        private string _bearerToken = "";

        public void AssignToken(string token)
        {
            _bearerToken = token;
        }

        public void Store(SecurityIdentifier userSID = null)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                // An empty token still stores a non-empty blob, which Retrieve decrypts back to an
                // empty string, so IsValid stays false.
                key.SetValue(ValueName, ProtectedString.Protect(_bearerToken, null, DataProtectionScope.CurrentUser));
            }
        }

        public void Remove()
        {
            _bearerToken = "";
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath, true))
            {
                // A missing key or value is not an error.
                key?.DeleteValue(ValueName, false);
            }
        }

        public string Retrieve()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                var stored = key?.GetValue(ValueName) as string;
                return string.IsNullOrEmpty(stored) ? "" : ProtectedString.Unprotect(stored, null, DataProtectionScope.CurrentUser);
            }
        }

        public bool IsValid()
        {
            // Only the token's presence is checked, not its expiry.
            return !string.IsNullOrEmpty(Retrieve());
        }
    }
}
