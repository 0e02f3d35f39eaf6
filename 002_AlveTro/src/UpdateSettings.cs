/*
 * Keeps details of a downloaded update and the time of the next update notification in application
 * settings. Each value is encrypted before storage and decrypted on read, using ProtectedString
 * with machine scope. Every setter saves the settings at once, so each change reaches disk
 * immediately. The four download fields have private setters and are written together through
 * SetUpdateFileInformation.
 */
using System;
using System.Security.Cryptography;
using MidaNo.Security;
using MidaNo.Settings;

namespace AlveTro
{
    public class UpdateSettings : IUpdateSettings
    {
        public string DownloadedUpdateVersion
        {
            get =>
                Decipher(Properties.Settings.Default.DownloadedUpdateVersion);
            private set
            {
                Properties.Settings.Default.DownloadedUpdateVersion = Cipher(value);
                // Flush memory to disk (allow NotifyManager to pick up changes)
                Properties.Settings.Default.Save();
            }
        }

        public string DownloadedUpdateUrl
        {
            get => Decipher(Properties.Settings.Default.DownloadedUpdateUrl);
            private set
            {
                Properties.Settings.Default.DownloadedUpdateUrl = Cipher(value);
                // Flush memory to disk (allow NotifyManager to pick up changes)
                Properties.Settings.Default.Save();
            }
        }

        public string DownloadedUpdateFileName
        {
            get => Decipher(Properties.Settings.Default.DownloadedUpdateFileName);
            private set
            {
                Properties.Settings.Default.DownloadedUpdateFileName = Cipher(value);
                // Flush memory to disk (allow NotifyManager to pick up changes)
                Properties.Settings.Default.Save();
            }
        }

        public string DownloadedUpdateHash
        {
            get => Decipher(Properties.Settings.Default.DownloadedUpdateHash);
            private set
            {
                Properties.Settings.Default.DownloadedUpdateHash = Cipher(value);
                // Flush memory to disk (allow NotifyManager to pick up changes)
                Properties.Settings.Default.Save();
            }
        }
        public DateTime? UpdateNextNotification
        {
            get
            {
                // An empty or unparseable stored value yields null; both ToString and TryParse use
                // the current culture, and the default format drops fractions of a second.
                if (DateTime.TryParse(Decipher(Properties.Settings.Default.UpdateNextNotification), out var nextUpdateNotification))
                {
                    return nextUpdateNotification;
                }
                return null;
            }
            set
            {
                // A null value is stored as an empty string by Cipher, which reads back as null.
                Properties.Settings.Default.UpdateNextNotification = Cipher(value?.ToString());
                // Flush memory to disk (allow NotifyManager to pick up changes)
                Properties.Settings.Default.Save();
            }
        }

        public void SetUpdateFileInformation(
            string downloadedUpdateVersion,
            string downloadedUpdateUrl,
            string downloadedUpdateFileName,
            string downloadedUpdateHash)
        {
            // Each assignment saves the settings on its own, so a call performs four saves.
            DownloadedUpdateVersion = downloadedUpdateVersion;
            DownloadedUpdateUrl = downloadedUpdateUrl;
            DownloadedUpdateFileName = downloadedUpdateFileName;
            DownloadedUpdateHash = downloadedUpdateHash;
        }

        private static string Cipher(string value)
        {
            // Null, empty or whitespace input is stored as an empty string without encryption, so
            // it reads back as an empty string rather than null; for example, "  " is stored as
            // "".
            return string.IsNullOrWhiteSpace(value)
                ? string.Empty
                : ProtectedString.Protect(value, null, DataProtectionScope.LocalMachine);
        }

        private static string Decipher(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;
            // LocalMachine scope ties the protected data to this machine rather than to a single
            // user account.
            return ProtectedString.Unprotect(value, null,
                DataProtectionScope.LocalMachine);
        }
    }
}
