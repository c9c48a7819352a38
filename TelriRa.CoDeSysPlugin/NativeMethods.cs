/*
 * Declares a user32 call that changes a window's show state without waiting for that window.
 */
using System;
using System.Runtime.InteropServices;

namespace TelriRa.CoDeSysPlugin
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Returns true when the operation was started.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ShowWindowAsync(IntPtr windowHandle, ShowWindowCommand command);
    }
}
