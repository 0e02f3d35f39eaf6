/*
 * Packs log data into zip archives with DotNetZip. CreateZipFile adds the whole data folder under
 * the common application data directory and saves it to the given path. AddToZip adds one file
 * under an entry name when it exists and logs instead of throwing otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ionic.Zip;
using System.IO;
using System.Windows;

namespace MidaNo
{
    public static class ZipLogs
    {
        public static void CreateZipFile(string zippedFilename)
        {
            string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AldaNexFolder.Data);

            using (ZipFile zip = new ZipFile())
            {

                zip.AddDirectory(logPath);
                zip.Save(zippedFilename);
            }
        }

        public static void AddToZip(ZipFile zip, string name, string filename)
        {
            if (File.Exists(filename))
            {
                try
                {
                    // FileShare.ReadWrite lets the file be read while another process still has it
                    // open for writing.
                    using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var buffer = new MemoryStream();
                        // Copying into memory gives the entry a snapshot, so the file stream can
                        // close before the archive is saved.
                        fileStream.CopyTo(buffer);
                        zip.AddEntry(name, buffer.ToArray());
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so one unreadable file does not stop the
                    // rest of the archive.
                    Logger.Error(string.Format("Error while zipping [{0}] to {1}", filename, ex.ToString()));
                }
            }
            else
            {
                Logger.Warning("File not found: " + filename);
            }
        }
    }
}
