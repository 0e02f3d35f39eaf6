/*
 * Keeps downloaded installers in the system temp folder and checks them before they are run. Save
 * hashes the bytes with SHA-256 and writes them under the given name, returning the Base64 hash
 * for the caller to keep. Exists later rereads the file and either compares that hash or runs the
 * certificate checks again. Verify and that certificate path both go through VerifyCertificate,
 * which adds a flag for each failed check and asks Windows WinVerifyTrust about a temporary copy.
 * Errors are logged and turned into false, null or Unverifiable rather than thrown.
 */
namespace MidaNo.Device.Package
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    public class InstallerManager : IInstallerManager
    {

        /// <summary>
        /// Resolved once per process; every file name passed to these methods is combined with it,
        /// so names are relative to the temp folder.
        /// </summary>
        private static readonly string TempFolder = Path.GetTempPath();

        /// <summary>
        /// Verfies the correctness of hte package. This is done my checking the CODESIGN against AldaNex
        /// </summary>
        /// <param name="installerBytes">Installer content</param>
        /// <returns>Enum describing if the installer was verified</returns>
        public InstallerVerification Verify(byte[] installerBytes)
        {
            return VerifyCertificate(installerBytes);
        }

        public void Delete(string fileName)
        {
            try
            {
                string filePath = Path.Combine(TempFolder, fileName);
                // A missing file is ignored, and any IO error is only logged. A null name throws
                // inside Path.Combine and is logged the same way, so callers can pass an unset
                // setting.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Checks that the file matches the hash, returning the temp file path the file would be saved in
        /// </summary>
        /// <param name="fileName">File name of the file</param>
        /// <param name="hash">File hash of the file</param>
        /// <param name="filePath">The temp file path the file would be saved in</param>
        /// <returns>true if the file exists and the hash matches; otherwise false</returns>
        public static bool Exists(string fileName, string hash, out string filePath, bool verifyCertificate = false)
        {
            try
            {
                // The full temp path is set first, so a true result hands back the path that
                // Update passes to msiexec.
                filePath = Path.Combine(TempFolder, fileName);

                if (File.Exists(filePath))
                {
                    byte[] fileContent = File.ReadAllBytes(filePath);

                    if (fileContent != null)
                    {
                        // verifyCertificate picks the check: either the signature and public key
                        // checks of VerifyCertificate, or a comparison of the given hash with a
                        // fresh SHA-256 of the content.
                        if (verifyCertificate)
                        {
                            var certValid = VerifyCertificate(fileContent);
                            // Only a result exactly equal to Valid counts; any other value is
                            // logged with its name and yields false.
                            var verified = certValid == InstallerVerification.Valid;
                            if (certValid != InstallerVerification.Valid)
                            {
                                Logger.Error($"Installer Verification Failed: {certValid}.");
                            }
                            return verified;
                        }
                        else
                        {
                            // Hashes are Base64 strings from ComputeHash, so the stored hash must
                            // come from Save for this ordinal comparison to match.
                            return hash == ComputeHash(fileContent);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }

            // Reached when the file is missing or reading it threw.
            filePath = null;
            return false;
        }

        /// <summary>
        /// Checks if the file with the matching hash exists in the temp folder
        /// </summary>
        /// <returns><c>true</c> if installer exists; otherwise <c>false</c></returns>
        public bool Exists(string fileName, string hash)
        {
            // Instance form used through IInstallerManager; it always takes the hash comparison
            // path and discards the path.
            return InstallerManager.Exists(fileName, hash, out var _);
        }

        /// <summary>
        /// Saves the file under the specified name and returns the calculated hash
        /// </summary>
        /// <param name="fileName">Name of the file</param>
        /// <param name="installerBytes">File content</param>
        /// <param name="hash">Calculated file has</param>
        /// <returns>true if file was saved; otherwise flase</returns>
        public bool Save(string fileName, byte[] installerBytes, out string hash)
        {
            try
            {
                Logger.Debug("Saving package...");
                string tempFilePath = Path.Combine(TempFolder, fileName);

                // The hash is computed before the write, so a hashing failure, such as null bytes,
                // leaves no file behind and returns false with a null hash.
                hash = ComputeHash(installerBytes);
                if (hash != null)
                {
                    File.WriteAllBytes(tempFilePath, installerBytes);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }

            hash = null;
            return false;
        }

        /// <summary>
        /// Computes the has of the provided byte array
        /// </summary>
        /// <param name="installerBytes">installer byte array</param>
        /// <returns>Base-64 Encoded string of the hash</returns>
        private static string ComputeHash(byte[] installerBytes)
        {
            // A SHA-256 digest is 32 bytes, so the result is always a 44-character Base64 string.
            using (SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider())
            {
                return Convert.ToBase64String(sha256.ComputeHash(installerBytes));
            }
        }

        /// <summary>
        /// Checks if the public key and chain of a x509 certificate match AldaNex, and that its signature
        /// covers the installer's content, to verify the installer.
        /// </summary>
        /// <param name="installerBytes">Installer content</param>
        /// <returns>Enum describing if the installer was verified</returns>
        private static InstallerVerification VerifyCertificate(byte[] installerBytes)
        {
            if (installerBytes == null || installerBytes.Length < 1)
            {
                return InstallerVerification.Empty;
            }

            try
            {
                // Reads the signing certificate from the signed content; content it cannot read
                // throws CryptographicException, which is reported as NotSigned below.
                using (X509Certificate2 cert = new X509Certificate2(installerBytes))
                {
                    if (cert == null)
                    {
                        return InstallerVerification.NotSigned;
                    }

                    // The checks add up: ret starts at Valid and each failed check ORs in its own
                    // flag, so one result can report several failures.
                    var ret = InstallerVerification.Valid;

                    // Verify builds and checks the certificate chain with the default policy; a
                    // failure adds ChainVerificationFailed and the other checks still run.
                    if (!cert.Verify())
                    {
                        ret |= InstallerVerification.ChainVerificationFailed;
                    }

                    // The certificate's public key, as a hex string, must equal this fixed value
                    // exactly, tying the installer to one expected signing key.
                    if (cert.GetPublicKeyString() != "3082020A0282020100B024162CF4F6B69FEFBC576A335E64EA5970AFDE933BFDBF7BFB7CC84697F325E9EDD5041A2955D70925856E12E4FF0C23CABCB0079BF5E717CB112E650B0F485A2A825B2FC91FD656A1BE5A5779F05241AE66D93B50916797C4D3742CA2443152BFF34CE9DD6D15C963A17DF3B1AB3AABA69916C7FC76608A9E5E643BA2DA62A2E696A27AEB753480662B9E0BF4D3AC51C15042410C3BD6D225805F6569D3AACE4DAC02B6003168B87FDBE47F0F10759BF257451EA5DB9CC5BE4FA8F023D47B9F98426BD66D6DA48B99D185939A7B299989D87C434FF5F1D989C227C998C3A75EB32A20B3AFC27ACDE006902390E7589022D8BC6EDEDDE1F04C974FE07CA431F4C2735500596A87972C4EA3698AFDE3EC34303C689B919448CEA2DCDFBAB1A9B32B1218A53C81DD29925CC17529F9168C393B2C4A7E94C012618BDFC9038DB02638660DBD5F0FBEC5E1517F991BF1464F66A8933C5AC11E98ADCBACF177A7CECDA87B36147362BF77855C6E6234A3FCACA70D67F88482CAE989412C3F8D6ADAB9CF4B187C963A212154E82A55F708F8EC64AC9ACC2777B27B7F4D71F062EC7FA603107B39F49023A14C2D5A7EC954D74A9BEC15320E8C84291A3D6A2F78BE4B5B6C4DA13E5AAFBED227CE67C65AA5DCBA6303375ED6B9DEE1B0F795B7E7CB9F4F8D98556EA28FBF64E1DC6FD3F8A6C1582A3CE95D75F2A99510315FD3B423010203010001")
                    {
                        ret |= InstallerVerification.PublicKeyMismatch;
                    }

                    // The embedded certificate alone does not show the bytes are unaltered, so
                    // Windows checks the content signature separately.
                    if (!SignatureVerified(installerBytes))
                    {
                        ret |= InstallerVerification.NotSigned;
                    }
                    return ret;
                }
            }
            catch (CryptographicException ce)
            {
                // Bytes that cannot be parsed carry no readable signature, so they report
                // NotSigned instead of Unverifiable.
                return InstallerVerification.NotSigned;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }

            return InstallerVerification.Unverifiable;
        }

        /// <summary>
        /// Checks with Windows that the installer's signature is valid over its whole content.
        /// </summary>
        /// <param name="installerBytes">Installer content</param>
        /// <returns>true if the signature matches the content; otherwise false</returns>
        private static bool SignatureVerified(byte[] installerBytes)
        {
            // WinVerifyTrust works on a file path, so the bytes go to a new temp file that the
            // finally block always deletes.
            string filePath = Path.GetTempFileName();
            IntPtr fileInfo = IntPtr.Zero;
            try
            {
                File.WriteAllBytes(filePath, installerBytes);
                // The file info struct lives in unmanaged memory because WinTrustData reaches it
                // through the pFile pointer.
                fileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
                // cbStruct tells the API the struct size; the false argument skips freeing old
                // contents, since the new block holds none.
                Marshal.StructureToPtr(new WinTrustFileInfo { cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), pcwszFilePath = filePath }, fileInfo, false);
                // WTD_UI_NONE suppresses any dialog and WTD_CHOICE_FILE tells the API that pFile
                // points to a file info struct; the other fields stay zero.
                var data = new WinTrustData { cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData)), dwUIChoice = WTD_UI_NONE, dwUnionChoice = WTD_CHOICE_FILE, pFile = fileInfo };
                // Zero is the success code; any other result, such as a missing or bad signature
                // or a failed trust check, returns false.
                return WinVerifyTrust(IntPtr.Zero, WINTRUST_ACTION_GENERIC_VERIFY_V2, ref data) == 0;
            }
            finally
            {
                if (fileInfo != IntPtr.Zero)
                {
                    // DestroyStructure frees the unmanaged copy of the path string, which lives
                    // inside the block, so it must run before the block itself is freed.
                    Marshal.DestroyStructure(fileInfo, typeof(WinTrustFileInfo));
                    Marshal.FreeHGlobal(fileInfo);
                }
                File.Delete(filePath);
            }
        }

        private const uint WTD_UI_NONE = 2;
        private const uint WTD_CHOICE_FILE = 1;
        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// Field order and Unicode strings follow the native WINTRUST_FILE_INFO layout, so the
        /// fields must not be reordered.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);
    }
}
