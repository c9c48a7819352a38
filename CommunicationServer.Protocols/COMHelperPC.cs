/*
 * Desktop counterpart of COMHelper, with the same load, probe and release steps bound to kernel32
 * instead of coredll.dll. COMHelperFactory picks it whenever the platform is not Windows CE, so
 * for example Create("x.dll", true) on a PC maps the DLL with DONT_RESOLVE_DLL_REFERENCES through
 * this class.
 */
using System;
using System.Runtime.InteropServices;

namespace CommunicationServer.Protocols
{
    /// <summary>
    /// Helper object for working with COM dlls.
    /// </summary>
    public class COMHelperPC : COMHelperBase
    {

        [DllImport("kernel32", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryW(string lpLibFileName);

        [DllImport("kernel32", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryExW(string lpLibFileName, IntPtr hFile, COMHelperBase.LoadLibraryFlags dwFlags);

        [DllImport("kernel32", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        public COMHelperPC(string filePath, bool isDelete = false) : base(filePath)
        {
            // Neither load call throws on failure; a zero handle is stored, and the failure shows
            // up only as MethodExists and ShouldSelfRegister returning false.
            m_ModuleHandle = isDelete ? LoadLibraryExW(filePath, IntPtr.Zero, COMHelperBase.LoadLibraryFlags.DONT_RESOLVE_DLL_REFERENCES) : LoadLibraryW(filePath);
        }

        ~COMHelperPC()
        {
            Close();
        }

        protected override void Close()
        {
            if (m_ModuleHandle != IntPtr.Zero)
            {
                FreeLibrary(m_ModuleHandle);
                // Reset so the finalizer chain and explicit Close calls do not free the same
                // module twice.
                m_ModuleHandle = IntPtr.Zero;
            }
        }

        protected override bool MethodExists(string methodName)
        {
            // The export name is matched exactly, so "DllRegisterServer" is found only if the DLL
            // exports that precise name.
            if (m_ModuleHandle != IntPtr.Zero)
                return GetProcAddress(m_ModuleHandle, methodName) != IntPtr.Zero;
            else
                return false;
        }

    }
}
