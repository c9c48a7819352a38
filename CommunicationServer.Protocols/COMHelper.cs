/*
 * Loads a native DLL through the Windows CE coredll.dll exports and implements the two hooks
 * COMHelperBase needs: MethodExists probes exports with GetProcAddress, and Close releases the
 * module. The handle lives in the inherited m_ModuleHandle, is set once in the constructor and is
 * zeroed on release.
 */
using System;
using System.Runtime.InteropServices;
using CommunicationServer.Protocols.Interfaces;

namespace CommunicationServer.Protocols
{
    /// <summary>
    /// Helper object for working with COM dlls.
    /// </summary>
    public class COMHelper : COMHelperBase
    {
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr LoadLibraryW(string lpLibFileName);

        [DllImport("coredll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryExW(string lpLibFileName, IntPtr hFile, LoadLibraryFlags dwFlags);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("coredll.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        public COMHelper(string filePath, bool isDelete = false) : base(filePath)
        {
            // With isDelete the library is mapped with DONT_RESOLVE_DLL_REFERENCES, so DllMain is
            // not called and dependent DLLs are not loaded; a failed load leaves a zero handle.
            m_ModuleHandle = isDelete ? LoadLibraryExW(filePath, IntPtr.Zero, LoadLibraryFlags.DONT_RESOLVE_DLL_REFERENCES) : LoadLibraryW(filePath);
        }

        ~COMHelper()
        {
            Close();
        }

        protected override void Close()
        {
            if (m_ModuleHandle != IntPtr.Zero)
            {
                FreeLibrary(m_ModuleHandle);
                // Zeroing makes repeat calls no-ops, which matters because Dispose,
                // ICOMHelper.Close and both this and the base finalizer all call Close.
                m_ModuleHandle = IntPtr.Zero;
            }
        }

        protected override bool MethodExists(string methodName)
        {
            if (m_ModuleHandle != IntPtr.Zero)
                return GetProcAddress(m_ModuleHandle, methodName) != IntPtr.Zero;
            else
                return false;
        }
    }
}
