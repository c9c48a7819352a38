/*
 * Installs and removes CAB packages by running the Windows CE tools wceload.exe and unload.exe,
 * waiting for each to exit and then calling RegistryHelper.RegFlush. Every method returns at once
 * on any other platform.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace CommunicationServer.Protocols
{
    internal class CabHelper
    {
        public static void Unpack(string cabPath, string reservedPath)
        {
            if (System.Environment.OSVersion.Platform != PlatformID.WinCE)
            {
                return;
            }

            if (File.Exists(cabPath))
            {
                // The CAB keeps its file name but moves to the root, e.g. "\Temp\app.CAB" becomes
                // "\app.CAB"; File.Move throws if that file already exists.
                string programPath = String.Format(@"\{0}", Path.GetFileName(cabPath));

                File.Move(cabPath, programPath);
                // The installer is given reservedPath here, not the moved file.
                string parameters = String.Format("\"{0}\" /install", reservedPath);

                using (var installProcess = Process.Start(@"\windows\wceload.exe", parameters))
                {
                    // Blocking here keeps RegFlush after the installer has finished.
                    installProcess.WaitForExit();
                }

                RegistryHelper.RegFlush();
            }
        }

        public static void Unpack(string cabPath)
        {
            if (System.Environment.OSVersion.Platform != PlatformID.WinCE)
            {
                return;
            }
            // Case-sensitive change of the path string only, e.g. "\Temp\app.arm.CAB" gives
            // "\Temp\app.CAB"; the file on disk is not renamed, so the shortened path must already
            // exist or the method returns.
            string newCabPath = cabPath.Replace(@".arm.CAB", @".CAB");
            cabPath = newCabPath;

            if (!File.Exists(cabPath))
            {
                return;
            }
          
            string arguments = String.Format("\"{0}\" /install", cabPath);

            using (var installProcess = Process.Start(@"\windows\wceload.exe", arguments))
            {
                installProcess.WaitForExit();
            }

            RegistryHelper.RegFlush();
        }

        public static void Uninstall(string installPath, string cabName)
        {
            if (System.Environment.OSVersion.Platform != PlatformID.WinCE)
            {
                return;
            }

            // Only the quoted cabName is handed to unload.exe.
            using (var uninstallProcess = Process.Start(@"\windows\unload.exe", String.Format("\"{0}\"", cabName)))
            {
                uninstallProcess.WaitForExit();
            }

            RegistryHelper.RegFlush();
        }
    }
}
