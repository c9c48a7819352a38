using System;
using System.Runtime.InteropServices;

namespace TelriRa.ValriTec.WarpPlugin.Authentication
{
    /// <summary>
    /// Windows-only entry points; calling one where wininet.dll cannot be loaded throws
    /// DllNotFoundException.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>WinINet's option setter; option 42 (INTERNET_OPTION_END_BROWSER_SESSION) ends the sign-in browser session.</summary>
        [DllImport("wininet.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int lpdwBufferLength);
    }
}
