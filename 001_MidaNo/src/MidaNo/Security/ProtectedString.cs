/*
 * Round-trips text through ProtectedData as UTF-8 bytes encoded in base64. Unprotect needs the
 * same entropy and scope, and it throws when the data is not base64 or the caller cannot decrypt
 * it.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MidaNo.Security
{
    /// <summary>
    /// Data-protection of text, kept as base64.
    /// </summary>
    public static class ProtectedString
    {
        public static string Protect(string value, byte[] entropy, DataProtectionScope scope)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), entropy, scope));
        }

        public static string Unprotect(string value, byte[] entropy, DataProtectionScope scope)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), entropy, scope));
        }
    }
}
