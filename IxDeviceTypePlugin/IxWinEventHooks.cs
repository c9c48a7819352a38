/*
 * Reacts to windows shown by a watched process by minimizing its license dialog and its main
 * window. OnObjectShow reads each shown window's class name and title and tries the license check
 * first, then the main-window check. mainWindowSeen is the only state, and it persists across
 * calls.
 */
using TelriRa.AutomationPortal.Api.WindowHandling;
using System;

namespace TelriRa.IxDeviceTypePlugin
{
    public partial class IxWinEventHooks : WinEventHooksBase
    {
        private bool mainWindowSeen = false;

        public IxWinEventHooks(uint processId, string pluginName) : base(processId, pluginName)
        {
        }

        protected override void OnObjectShow(IntPtr hWinEventHook, IntPtr windowHandle, uint dwEventThread, uint dwmsEventTime)
        {
            string className = NativeWin32.GetClassName(windowHandle);
            string windowText = NativeWin32.GetWindowText(windowHandle);

            if (MinimizeLicenseDialog(windowHandle, className))
            {
                return;
            }

            if (MinimizeMainWindow(windowHandle, windowText))
            {
                return;
            }
        }

        private static bool MinimizeLicenseDialog(IntPtr window, string className)
        {
            // Every window whose class name contains LicenseDialogClass is minimized, each time it
            // appears.
            if (className.Contains(LicenseDialogClass))
            {
                NativeWin32.MinimizeWindow(window);
                return true;
            }

            return false;
        }

        private bool MinimizeMainWindow(IntPtr window, string windowTitle)
        {
            // Once the main window has been handled this returns true without minimizing anything,
            // so only the first matching window is minimized and later windows, matching or not,
            // are left alone.
            if (mainWindowSeen)
            {
                return true;
            }

            // Matches on the window title, compared against MainWindowClass.
            if (windowTitle.Contains(MainWindowClass))
            {
                mainWindowSeen = true;
            }
            else
            {
                return false;
            }

            NativeWin32.MinimizeWindow(window);
            return true;
        }
    }
}
