/*
 * Keeps installer files in memory for tests: bytes and hashes sit in two dictionaries keyed by
 * file name, Verify returns whatever VerificationResult holds, and SaveSucceeds decides whether
 * saving works. Only the hash-returning Save records a hash, so Exists matches only files saved
 * that way or put into both dictionaries by a test.
 */
namespace MidaNo.Mocks
{
    using MidaNo.Device.Package;
    using System;
    using System.Collections.Generic;

    public class InstallerManagerMock : IInstallerManager
    {
        public InstallerVerification VerificationResult { get; set; }

        public Dictionary<string, byte[]> Files { get; set; } = new Dictionary<string, byte[]>();

        public Dictionary<string, string> Hashes { get; set; } = new Dictionary<string, string>();

        public bool SaveSucceeds { get; set; } = true;

        public void Delete(string fileName)
        {
            if (Files.ContainsKey(fileName))
            {
                Files.Remove(fileName);
            }
        }

        public bool Exists(string fileName, string hash)
        {
            // A file in Files with no entry in Hashes never counts as existing.
            return Files.ContainsKey(fileName) && Hashes.ContainsKey(fileName) && Hashes[fileName] == hash;
        }

        /// <summary>
        /// Stores the bytes without recording a hash, so Exists stays false for this name unless
        /// Hashes is filled separately.
        /// </summary>
        public bool Save(string fileName, byte[] installerBytes)
        {
            if (SaveSucceeds)
            {
                Files[fileName] = installerBytes;
                return true;
            }
            return false;
        }

        public bool Save(string fileName, byte[] installerBytes, out string hash)
        {
            if (SaveSucceeds)
            {
                Files[fileName] = installerBytes;
                // The hash is the Base64 text of the bytes themselves, not a digest, so tests can
                // predict it; bytes 1, 2, 3 give AQID.
                hash = Convert.ToBase64String(installerBytes);
                Hashes[fileName] = hash;
                return true;
            }
            hash = null;
            return false;
        }

        public InstallerVerification Verify(byte[] installer)
        {
            return VerificationResult;
        }

        public InstallerVerification Verify(string fileName)
        {
            return VerificationResult;
        }
    }
}
