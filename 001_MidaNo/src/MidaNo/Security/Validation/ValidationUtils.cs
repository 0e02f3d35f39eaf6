/*
 * String checks for validating responses; each returns an error text through its out parameter
 * only when the check fails.
 */
namespace MidaNo.Security.Validation
{
    using System;

    public static class ValidationUtils
    {
        /// <summary>
        /// Version.TryParse needs two to four numeric parts, so "1.2" passes and "1" or null fails.
        /// </summary>
        public static bool IsVersion(this string versionString, out string error)
        {
            if (Version.TryParse(versionString, out _))
            {
                error = null;
                return true;
            }

            error = "Invalid version format: " + versionString;
            return false;
        }

        public static bool MeetsMinimumUrlRequirements(this string url, out string error)
        {
            // The error is set first and cleared only on success, so every false return carries
            // it.
            error = "Invalid URL: " + url;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return false;
            }

            // Only absolute https URLs on the default port with a DNS host name pass; an IP
            // address host, or https on port 8443, fails.
            if (uri.IsWellFormedOriginalString() && uri.Scheme == "https" && uri.IsDefaultPort && uri.HostNameType == UriHostNameType.Dns)
            {
                error = null;
                return true;
            }

            return false;
        }
    }
}
