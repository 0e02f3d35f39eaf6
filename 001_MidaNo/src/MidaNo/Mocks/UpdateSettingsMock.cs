/*
 * Keeps update settings in plain properties so tests can set and read them directly.
 */
namespace MidaNo.Mocks
{
    using MidaNo.Settings;
    using System;

    public class UpdateSettingsMock : IUpdateSettings
    {
        public string DownloadedUpdateVersion { get; set; }

        public string DownloadedUpdateUrl { get; set; }

        public string DownloadedUpdateFileName { get; set; }

        public string DownloadedUpdateHash { get; set; }

        public DateTime? UpdateNextNotification { get; set; }

        /// <summary>
        /// Sets all four values in one call, as PackageManager does after a verified download;
        /// UpdateNextNotification is left unchanged.
        /// </summary>
        public void SetUpdateFileInformation(string downloadedUpdateVersion, string downloadedUpdateUrl, string downloadedUpdateFileName, string hash)
        {
            DownloadedUpdateVersion = downloadedUpdateVersion;
            DownloadedUpdateUrl = downloadedUpdateUrl;
            DownloadedUpdateFileName = downloadedUpdateFileName;
            DownloadedUpdateHash = hash;
        }
    }
}
