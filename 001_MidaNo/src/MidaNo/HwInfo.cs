/*
 * Derives a machine identifier from hardware serials read over WMI. The processor, baseboard and
 * BIOS values are joined in that fixed order and hashed, so the result is the same on every run on
 * unchanged hardware.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace MidaNo
{
    public static class HwInfo
    {
        /// <summary>
        /// A SHA-256 hash of the processor, baseboard and BIOS identifiers that WMI reads.
        /// </summary>
        public static string GenerateUniqueMachineId()
        {
            var ids = Identifier("Win32_Processor", "ProcessorId")
                + Identifier("Win32_BaseBoard", "SerialNumber")
                + Identifier("Win32_BIOS", "SerialNumber");
            using (var sha256 = SHA256.Create())
            {
                // BitConverter gives uppercase hex pairs joined by dashes; removing the dashes
                // leaves 64 hex characters.
                return BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(ids))).Replace("-", "");
            }
        }

        private static string Identifier(string wmiClass, string property)
        {
            var result = "";
            using (var mc = new ManagementClass(wmiClass))
            {
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // Values from every instance are appended without separators, and a null
                    // property adds nothing.
                    result += mo[property]?.ToString();
                }
            }
            return result;
        }
    }
}
