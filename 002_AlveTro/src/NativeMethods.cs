using System;
using System.Runtime.InteropServices;

namespace AlveTro
{
    internal static class NativeMethods
    {
        private const int INTERNET_OPTION_END_BROWSER_SESSION = 42;

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        /// <summary>
        /// Drops the session cookies of the embedded browser, so the next sign-in starts fresh.
        /// </summary>
        public static void EndBrowserSession()
        {
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
        }
    }
}
