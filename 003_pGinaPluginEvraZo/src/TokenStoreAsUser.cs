using System;
using System.Security.Principal;
using Microsoft.Win32;
using MidaNo.Security;

// It implements the Store function of the "ITokenStore" Interface
// Similar to -- CertInstallerAsUser

namespace pGina.Plugin.EvraZo
{
    using MidaNo;

    /// <summary>
    /// Writes the bearer token, encrypted, under HKEY_USERS\&lt;SID&gt;\SOFTWARE\AldaNex. Store
    /// needs that user's hive to be loaded.
    /// </summary>
    public class TokenStoreAsUser : ITokenStore
    {
        // The bearer token to be stored
        private String _bearerToken = "";

        public TokenStoreAsUser()
        {
        }

        public void AssignToken(String bearerToken)
        {
            _bearerToken = bearerToken;
        }

        /// <summary>
        /// Every failure, including an unassigned token or a missing hive, is logged and swallowed,
        /// so the caller cannot detect that nothing was stored.
        /// </summary>
        public void Store(SecurityIdentifier userSID)
        {
            try
            {
                if (string.IsNullOrEmpty(_bearerToken))
                    throw new Exception("Bearer token not assigned");

                // User Subtree
                // setting subtree to user 
                String sidsub = userSID.Value + @"\\" + @"SOFTWARE";
                // OpenSubKey returns null when the hive is not loaded, and the null access on the
                // next line then lands in the catch block.
                using (RegistryKey key = Registry.Users.OpenSubKey(sidsub, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    // CreateSubKey opens the key if it already exists, so repeated calls reuse the
                    // same key and overwrite the value.
                    using (RegistryKey aldaNexKey = key.CreateSubKey(@"AldaNex"))
                    {
                        // Secure the bearer token
                        String securedBearerToken = ProtectedString.Protect(_bearerToken, null, System.Security.Cryptography.DataProtectionScope.CurrentUser);

                        // Store the bearer token
                        aldaNexKey.SetValue(@"Bearer", securedBearerToken);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        public void Remove()
        {
            throw new NotImplementedException();
        }

        public String Retrieve()
        {
            throw new NotImplementedException();
        }

        public bool IsValid()
        {
            throw new NotImplementedException();
        }
    }
}
