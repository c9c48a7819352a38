/*
 * Handles windows shown by the process whose id is passed to the base hook class. Each shown
 * window's title is checked in turn. A wait window is made topmost, a configuration tool window is
 * hidden, and an "Error" window is minimized, with at most one handler acting on each window.
 */
using TelriRa.AutomationPortal.Api.WindowHandling;
using System;
using System.Windows;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
  public class CoDeSysWinEventHooks : WinEventHooksBase
  {
    /// <summary>
    /// Counts minimized error windows for the whole life of this hook object.
    /// </summary>
    private int _numberOfMinimize = 0;

    public CoDeSysWinEventHooks(uint processId, string pluginName) : base(processId, pluginName)
    { }

    protected override void OnObjectShow(IntPtr hWinEventHook, IntPtr windowHandle, uint dwEventThread, uint dwmsEventTime)
    {
      var windowTitleText = NativeWin32.GetWindowText(windowHandle);

      if (CloseProgressWindow(windowHandle, windowTitleText)) return;
      if (HideConfigurationTool(windowHandle, windowTitleText)) return;
      CloseTheErrorMessageBoxes(windowHandle, windowTitleText);
    }

    private bool CloseTheErrorMessageBoxes(IntPtr windowHandle, string windowTitle)
    {
      if (windowTitle != "Error")
        return false;

      // The check comes before the increment, so counts 0 and 1 pass and only the first two error
      // windows are minimized. The third sees 2 and is left as it is.
      if (_numberOfMinimize > 1)
        return false;

      AutomationPortal.Api.WindowHandling.NativeWin32.MinimizeWindow(windowHandle);
      _numberOfMinimize++;
      return true;
    }

    private bool HideConfigurationTool(IntPtr windowHandle, string windowTitle)
    {
      if (!windowTitle.Contains("Configuration Tool for \"MultiTouch\""))
        return false;

      AutomationPortal.Api.WindowHandling.NativeWin32.HideWindow(windowHandle);
      return true;
    }

    private bool CloseProgressWindow(IntPtr windowHandle, string windowTitle)
    {
      if (!windowTitle.Contains("Please Wait..."))
        return false;

      AutomationPortal.Api.WindowHandling.NativeWin32.MakeWindowTopMost(windowHandle);
      return true;
    }
  }
}
