/*
 * Carries the server's answer to an update check, read from JSON, and checks it before use.
 * Validate gathers every problem from GetErrors and throws one ResponseInvalidException that lists
 * them all, so a caller gets either a fully checked object or an exception. Version and download
 * URL are checked only when an update is available, while the next check time is always checked.
 */
namespace MidaNo.Device.Package
{
    using Newtonsoft.Json;
    using MidaNo.Security.Validation;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Seralizence class for recieving information about a potential update package
    /// </summary>
    public sealed class AvailableUpdatePackageResponse : IValidatedResponse
    {
        /// <summary>
        /// Flag to indicate if there is an update available.
        /// </summary>
        [JsonProperty(PropertyName = "available")]
        public bool Available { get; set; }

        /// <summary>
        /// Version of the update package. Must meet ver.sion requirements.  It will be checked
        /// that the verison meets requirements by <see cref="MidaNo.Security.Validation.ValidationUtils.IsVersion(string, out string)" />.
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        /// <summary>
        /// Name of the package. (i.e., AldaNex Desktop)
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Url where the package is located. It will be checked that the verison meets https requirements by
        /// <see cref="MidaNo.Security.Validation.ValidationUtils.MeetsMinimumUrlRequirements(string, out string)" />.
        /// </summary>
        [JsonProperty(PropertyName = "download_url")]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// Next time to check for a new update in UTC. Must meet minimum requirements of at least one hour in the future, to prevent excessive
        /// hitting of the end point.
        /// </summary>
        [JsonProperty(PropertyName = "next_check")]
        public DateTime NextCheck { get; set; }

        /// <summary>
        /// The smallest gap, in hours, allowed between now and NextCheck. At 1, a NextCheck 30
        /// minutes ahead fails and one two hours ahead passes.
        /// </summary>
        private static int MinimumNextCheckHoursInTheFuture = 1;

        public void Validate()
        {
            // ToList runs the lazy iterator once, so every error is collected before deciding
            // whether to throw.
            var errors = GetErrors().ToList();
            if (errors.Count > 0)
            {
                throw new ResponseInvalidException(errors);
            }
        }

        private IEnumerable<string> GetErrors()
        {
            if (Available)
            {
                if (!ValidationUtils.IsVersion(Version, out var versionError))
                {
                    yield return versionError;
                }
            }

            // When Available is false, neither Version nor DownloadUrl is checked, so a no-update
            // response may leave both null.
            if (Available)
            {
                if (!ValidationUtils.MeetsMinimumUrlRequirements(DownloadUrl, out var downloadUrlError))
                {
                    yield return downloadUrlError;
                }
            }

            // Always check next check requirements.
            if (DateTime.UtcNow.AddHours(MinimumNextCheckHoursInTheFuture) > NextCheck.ToUniversalTime())
            {
                // Both sides are compared in UTC, so a NextCheck given in local time is converted
                // before the comparison.
                yield return $"Next Update Check must be at least {MinimumNextCheckHoursInTheFuture} hours in the future. Found {NextCheck.ToUniversalTime()}";
            }
        }
    }
}
