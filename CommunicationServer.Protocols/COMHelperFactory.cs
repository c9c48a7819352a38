using System;
using CommunicationServer.Protocols.Interfaces;

namespace CommunicationServer.Protocols
{
    public class COMHelperFactory
    {
        /// <summary>
        /// Creates COMHelper object to work with COM dlls.
        /// </summary>
        /// <param name="filePath">Path to COM dll.</param>
        /// <param name="isDelete">Is file should be deleted after using.</param>
        /// <returns>COM Interop object.</returns>
        internal static ICOMHelper Create(string filePath, bool isDelete = false)
        {
            // Windows CE exposes these loader functions from coredll.dll. Every other platform,
            // non-Windows ones included, gets the kernel32 version.
            if (System.Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                return new COMHelper(filePath, isDelete);
            }
            else
            {
                return new COMHelperPC(filePath, isDelete);
            }
        }
    }
}
