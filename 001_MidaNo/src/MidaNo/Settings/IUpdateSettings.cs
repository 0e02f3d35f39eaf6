/*
 * Declares stored update settings: details of a downloaded update, which are set together in one
 * call, plus a next-notification time that can be read, written or left null.
 */
using System;

namespace MidaNo.Settings
{
    public interface IUpdateSettings
    {
        string DownloadedUpdateVersion { get; }
        string DownloadedUpdateUrl { get; }
        string DownloadedUpdateFileName { get; }
        string DownloadedUpdateHash { get; }
        DateTime? UpdateNextNotification { get; set; } 

        void SetUpdateFileInformation(string downloadedUpdateVersion, string downloadedUpdateUrl,
            string downloadedUpdateFileName, string downloadedUpdateHash);
    }
}
