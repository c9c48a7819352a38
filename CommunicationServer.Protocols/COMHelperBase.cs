/*
 * Shared logic for a loaded COM DLL: derived classes fill m_ModuleHandle and supply the platform
 * calls, while this class routes the ICOMHelper and IDisposable calls to them. Registration goes
 * through RegistryHelper.RegUpdate with the stored path and handle, and ShouldSelfRegister tests
 * for a DllRegisterServer export.
 */
using System;
using CommunicationServer.Protocols.Interfaces;

namespace CommunicationServer.Protocols
{
    /// <summary>
    /// Base class for working with COM dlls.
    /// </summary>
    public abstract class COMHelperBase : ICOMHelper, IDisposable
    {
        private const string entryPointRegister = "DllRegisterServer";
        private const string entryPointUnregister = "DllUnregisterServer";

        [Flags()]
        public enum LoadLibraryFlags : uint
        {
            DONT_RESOLVE_DLL_REFERENCES = 0x00000001,
            LOAD_IGNORE_CODE_AUTHZ_LEVEL = 0x00000010,
            LOAD_LIBRARY_AS_DATAFILE = 0x00000002,
            LOAD_LIBRARY_AS_DATAFILE_EXCLUSIVE = 0x00000040,
            LOAD_LIBRARY_AS_IMAGE_RESOURCE = 0x00000020,
            LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008,
            LOAD_LIBRARY_SEARCH_DLL_LOAD_DIR = 0x100,
            LOAD_LIBRARY_SEARCH_SYSTEM32 = 0x00000800,
            LOAD_LIBRARY_SEARCH_DEFAULT_DIRS = 0x00001000,
        }

        /// <summary>
        /// Set by derived constructors; IntPtr.Zero after a failed load or once closed.
        /// </summary>
        protected IntPtr m_ModuleHandle;
        private string m_FilePath;

        /// <summary>
        /// Close library handle.
        /// </summary>
        protected abstract void Close();
        protected abstract bool MethodExists(string methodName);

        public COMHelperBase(string filePath)
        {
            m_FilePath = filePath;
        }

        ~COMHelperBase()
        {
            Close();
        }

        protected void SelfRegister()
        {
            // True is passed here and false in SelfUnregister; the handle is not checked first, so
            // a zero handle is passed on as is.
            RegistryHelper.RegUpdate(m_ModuleHandle, m_FilePath, true);
        }

        protected void SelfUnregister()
        {
            RegistryHelper.RegUpdate(m_ModuleHandle, m_FilePath, false);
        }

        protected bool ShouldSelfRegister()
        {
            // False when the DLL lacks this export or the handle is zero, since MethodExists
            // checks the handle first.
            return MethodExists(COMHelperBase.entryPointRegister);
        }

        #region ICOMHelper Members

        void IDisposable.Dispose()
        {
            Close();
            // The handle is already released, so finalizers are skipped; the ICOMHelper.Close path
            // does not suppress them, and the later finalizer finds a zero handle.
            GC.SuppressFinalize(this);
        }

        void ICOMHelper.Close()
        {
            Close();
        }

        void ICOMHelper.SelfRegister()
        {
            SelfRegister();
        }

        void ICOMHelper.SelfUnregister()
        {
            SelfUnregister();
        }

        bool ICOMHelper.ShouldSelfRegister()
        {
            return ShouldSelfRegister();
        }

        #endregion
    }
}
