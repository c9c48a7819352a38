using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace CommunicationServer.Protocols
{
    /// <summary>
    /// Help methods to access and manipulate the registry
    /// </summary>
    internal class RegistryHelper
    {
        #region Specific Registry definitions

        /// <summary>
        /// Registry base from HKEY_LOCAL_MACHINE
        /// </summary>
        private const uint HKEY_LOCAL_MACHINE = 0x80000002;
        /// <summary>
        /// Registry base from HKEY_CLASSES_ROOT
        /// </summary>
        private const uint HKEY_CLASSES_ROOT = 0x80000000;
        /// <summary>
        /// Registry base from HKEY_CURRENT_USER
        /// </summary>
        private const uint HKEY_CURRENT_USER = 0x80000001;
        /// <summary>
        /// Registry base from HKEY_USERS
        /// </summary>
        private const uint HKEY_USERS = 0x80000003;

        /// <summary>
        /// If the next value in the registry key is equal to this string, the value is 
        /// default value.
        /// </summary>
        public const string RegistryDefaultValue = "Default";

        /// <summary>
        /// If the value is equal to this string, this entry is for the file system.
        /// </summary>
        public const string FileSystemEntry = "42429667-ae04-11d0-a4f8-00aa00a749b9";

        /// <summary>
        /// Name of the Hardware manufacturere.
        /// </summary>
        public const string TelriRa = "Weldera Electronics AB";

        #endregion
        #region Hardware registry info

        /// <summary>
        /// The trailing backslash lets callers append a cab name or GUID directly.
        /// </summary>
        public const string CabUnInstallerInfo = "SOFTWARE\\Apps\\Weldera Electronics AB NeoRT\\Installed Cabs\\";

        #endregion

        #region Keyboard Layout registry info

        public const string CleanKeyboardLayouts = "keyboard layout\\Preload\\2";

        /// <summary>
        /// Registry value for unload file
        /// </summary>
        public const string UnloadFile = "UnloadFile";

        #endregion

        #region Active Project registry info

        /// <summary>
        /// SetUnloadFile writes one value per file name under this key.
        /// </summary>
        public const string ProjectRegistryPath = "SOFTWARE\\Beijers\\Project";
        public const string ActiveProject = "ActiveProject";
        public const string DefaultProjectPath = "DefaultProjectPath";

        #endregion

        #region Device Info registry values

        public const string WelderaHardwareInfoRegPath = "SOFTWARE\\Beijers\\HardwareInfo";

        /// <summary>
        /// Registry value for brandtype name
        /// </summary>
        public const string BrandTypeName = "BrandTypeName";

        /// <summary>
        /// Registry value for brand id
        /// </summary>
        public const string BrandID = "BrandID";

        /// <summary>
        /// Registry value for hardware id
        /// </summary>
        public const string HardwareID = "HardwareID";

        #endregion
        #region RegistryClassFactory

        /// <summary>
        /// The clsid-key
        /// </summary>
        private const string RegistryFactoryClsid = "CLSID";
        /// <summary>
        /// Value of the marked for delete entry
        /// </summary>
        private const string RegistryFactoryMarkedForDelete = "MarkedForDelete";
        /// <summary>
        /// Class ID
        /// </summary>
        private const string RegistryClsid = "CLSID";

        #endregion

        #region Clean Keyboard Layout

        /// <summary>
        /// Registry path for keyboard layout like US, SE, IR.
        /// </summary>
        private const string RegistryKeyboardLayout = "00000409";
        /// <summary>
        /// Path to the keyboard layout preload index
        /// </summary>
        private const string RegistryPreloadPath = "keyboard layout\\Preload";
        /// <summary>
        /// Path to the first of the clean keyboard layout preload keys.
        /// </summary>
        private const string RegistryCleanKeyboardLayoutPreload1 = "keyboard layout\\Preload\\1";

        #endregion

        #region Update Font Link Substitute

        /// <summary>
        /// Registry path to the fonts
        /// </summary>
        private const string RegistryFontLinkSubstitutePath = @"SOFTWARE\Microsoft\FontLink\SystemLink\";

        #endregion


        /// <summary>
        /// coredll exists only on Windows CE. Both imports are called only behind an IsWinCE check,
        /// so a desktop never tries to load it.
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern int RegFlushKey(uint hKey);

        [DllImport("coredll.dll")]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        #region Private Utility methods

        /// <summary>
        /// Most helpers return early or return defaults when this is false. GetValueOrDefault and
        /// CleanKeyboardLayout do not check it and touch the registry on any platform.
        /// </summary>
        private static bool IsWinCE
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.WinCE;
            }
        }

        /// <summary>
        /// Writes all four root hives to storage so that changes made before the call are kept. Off
        /// CE it does nothing.
        /// </summary>
        internal static void RegFlush()
        {
            if (!IsWinCE)
                return;
            //Flushing keys
            RegFlushKey(HKEY_CLASSES_ROOT);
            RegFlushKey(HKEY_CURRENT_USER);
            RegFlushKey(HKEY_LOCAL_MACHINE);
            RegFlushKey(HKEY_USERS);
        }

        /// <summary>
        /// Does nothing for a zero handle. It blocks until the started explorer process exits, then
        /// flushes. With select set, the arguments are "dir,select" followed directly by
        /// targetPath.
        /// </summary>
        internal static void RegUpdate(IntPtr hwnd, string targetPath, bool select)
        {
            if (hwnd == IntPtr.Zero) return;
            string parameters = "dir" + (select ? ",select" : "");
            parameters += targetPath;
            using (Process process = Process.Start("explorer.exe", parameters))
            {
                process.WaitForExit();
            }
            RegFlush();
        }

        /// <summary>
        /// Returns the subkey names under the cab key as they are. The list is empty off CE or when
        /// the key is absent.
        /// </summary>
        internal static List<string> ListCabs()
        {
            List<string> cabs = new List<string>();
            if (!IsWinCE)
                return cabs;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(CabUnInstallerInfo, false))
            {
                if (key != null)
                {
                    string value;

                    string[] subkeys = key.GetSubKeyNames();

                    int i = 0;
                    {
                        while (i < subkeys.Length)
                        {
                            value = subkeys[i];
                            cabs.Add(value);
                            i++;
                        }
                    }
                }
            }
            return cabs;
        }

        internal static string GetIdFromCabName(string cabName)
        {
            // Returns "" off CE, when the key or value is missing, or on any registry error.
            return GetStringValueOrDefault(Registry.LocalMachine, CabUnInstallerInfo + cabName, "ProductGuid");
        }

        internal static string GetApplicationValue(string applicationId)
        {
            return GetStringValueOrDefault(Registry.LocalMachine, "ApplicationRegistryPath\\" + applicationId, "ApplicationValueName");
        }

        #endregion

        #region Cab Methods
        /// <summary>
        /// Nothing is written when no UninstallString is found for the GUID, and this includes
        /// every call off CE.
        /// </summary>
        internal static void RemoveApplication(string guid)
        {
            string applicationPath = GetStringValueOrDefault(Registry.LocalMachine, CabUnInstallerInfo + guid,
                "UninstallString");
            string targetRegistry = "ClassPathPrefix\\" + applicationPath + "\\ClassPathSuffix";

            if (string.IsNullOrEmpty(applicationPath))
                return;

            // Return values are not checked, so RegFlush runs even when a write did not happen.
            RegistrySetValue(Registry.ClassesRoot, targetRegistry, "ClassValueName", "ClassValue");
            RegistrySetValue(Registry.LocalMachine, CabUnInstallerInfo + guid, "CabValueName", "CabValue");

            RegFlush();
        }

        internal static string GetCabInstallPath(string cabName)
        {
            return GetStringValueOrDefault(Registry.LocalMachine, CabUnInstallerInfo + cabName, "InstallDir");
        }

        internal static string GetCabInstallType(string cabName)
        {
            return GetStringValueOrDefault(Registry.LocalMachine, CabUnInstallerInfo + cabName, "InstallType");
        }
        #endregion

        #region FactoryReset

        /// <summary>
        /// Removes every value (not subkeys) under the Preload key in HKLM. The false argument
        /// means names that have already disappeared do not throw.
        /// </summary>
        internal static void CleanKeyboardLayout()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryPreloadPath, true))
            {
                if (key != null)
                {
                    string[] layouts = key.GetValueNames();
                    foreach (string layout in layouts)
                    {
                        key.DeleteValue(layout, false);
                    }
                }
            }
        }



        /// <summary>
        /// Tells the running programs (WM_SETTINGCHANGE broadcast) that the terminal settings changed.
        /// </summary>
        internal static void NotifySettingsChanged()
        {
            // SendMessage waits until every top-level window has handled the broadcast.
            if (IsWinCE)
                SendMessage((IntPtr)0xFFFF, 0x001A, 0, 0);
        }

        /// <summary>
        /// Removes every value of the SystemLink key and keeps its subkeys. Only on CE.
        /// </summary>
        internal static void ClearFontLinks()
        {
            if (!IsWinCE)
                return;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryFontLinkSubstitutePath, true))
            {
                if (key != null)
                {
                    foreach (string font in key.GetValueNames())
                    {
                        key.DeleteValue(font, false);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the font name as the value name and the link as its data. Does nothing off CE.
        /// </summary>
        internal static void SetFontLink(string font, string link)
        {
            RegistrySetValue(Registry.LocalMachine, RegistryFontLinkSubstitutePath, font, link);
        }

        /// <summary>
        /// The file name becomes the value name and the path its data. The flush follows so the
        /// entry is stored right away.
        /// </summary>
        internal static void SetUnloadFile(string fileName, string filePath)
        {
            RegistrySetValue(Registry.LocalMachine, ProjectRegistryPath, fileName, filePath);
            RegFlush();
        }



        #endregion

        #region Private Registry helpers
        /// <summary>
        /// Gets a string value or the default string from the registry
        /// </summary>
        /// <param name="registryRoot">The RegistryRoot of the value</param>
        /// <param name="registryPath">The path of the where the value is located without the root.</param>
        /// <param name="valueName">Name of the value we want to retrieve.</param>
        /// <returns>The value or an empty string</returns>
        internal static string GetStringValueOrDefault(RegistryKey registryRoot, string registryPath,
            string valueName)
        {
            // Off CE this returns "" without opening the registry.
            string defaultValue = string.Empty;
            if (!IsWinCE)
                return defaultValue;
            return GetValueOrDefault(registryRoot, registryPath, valueName, defaultValue);
        }

        /// <summary>
        /// Gets a value from registry. If it could not get from the registry it will return the default value
        /// </summary>
        /// <param name="registryRoot">Registry root where we want to search</param>
        /// <param name="registryPath">Path of the where the value is located without the root.</param>
        /// <param name="valueName">Name of the value we want to retrieve.</param>
        /// <param name="defaultValue">The default value</param>
        /// <returns>Value from registry</returns>
        internal static string GetValueOrDefault(RegistryKey registryRoot, string registryPath, string valueName,
            string defaultValue)
        {
            string value = defaultValue;
            try
            {
                // Any exception, such as a denied open or a bad path, falls back to defaultValue.
                RegistryKey regKeyOperatingMode = registryRoot.OpenSubKey(registryPath, false);
                if (regKeyOperatingMode == null)
                {
                    return defaultValue;
                }
                // A missing value gives "" here, not defaultValue. A non-string value comes back
                // through ToString, so a DWORD 5 becomes "5".
                value = regKeyOperatingMode.GetValue(valueName, string.Empty).ToString();
                regKeyOperatingMode.Close();
            }
            catch (Exception)
            {
                return defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Set a value to the registry
        /// </summary>
        /// <param name="registryRoot">The root key for the value</param>
        /// <param name="registryPath">The path where the value will be placed or is placed.</param>
        /// <param name="valueName">Name of the value</param>
        /// <param name="value">The value we want to add or change</param>
        /// <returns>True for success else false</returns>
        internal static bool RegistrySetValue(RegistryKey registryRoot, string registryPath, string valueName, object value)
        {
            // Returns false off CE and on any exception. A missing key is created together with
            // any missing intermediate keys.
            if (!IsWinCE)
                return false;
            try
            {
                RegistryKey registryKey = registryRoot.OpenSubKey(registryPath, true);
                if (registryKey == null)
                {
                    registryKey = registryRoot.CreateSubKey(registryPath);
                }
                registryKey.SetValue(valueName, value);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region SetSystemTime

        /// <summary>
        /// Sets iTime to "1" under HKCU ControlPanel\International. Only on CE, and the outcome is
        /// not reported.
        /// </summary>
        internal static void SetSystemTime()
        {
            if (!IsWinCE)
                return;
            try
            {
                // Set time formate
                RegistrySetValue(Registry.CurrentUser, "ControlPanel\\International", "iTime", "1");

                // Set Time
                RegistrySetValue(Registry.CurrentUser, "ControlPanel\\International", "iTime", "1");


            }
            catch (Exception)
            {
                //Dummy exception to solve the excptiion warning
            }
        }
        #endregion
    }

}
