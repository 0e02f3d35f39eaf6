/*
 * Bit flags for installer verification outcomes that can be combined; Valid is zero, so it means
 * no other flag is set.
 */
using System;

namespace MidaNo.Device.Package
{
    [Flags]
    public enum InstallerVerification
    {
        Valid = 0x0000,
        ChainVerificationFailed = 0x0001,
        PublicKeyMismatch = 0x0002,
        NotSigned = 0x0004,
        FileNotFound = 0x0008,
        Empty = 0x0010,
        Unverifiable = 0x0020,
    }
}
