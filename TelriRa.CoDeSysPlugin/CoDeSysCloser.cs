using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace TelriRa.CoDeSysPlugin
{
    /// <summary>
    /// Ends a CODESYS that the portal started without UI (--noUI) once no portal process runs any more:
    /// nothing else would end it, since its console thread waits for ever.
    /// </summary>
    internal class CoDeSysCloser
    {
        private const string PortalProcessName = "WARP";
        private static readonly TimeSpan CheckPeriod = TimeSpan.FromSeconds(10);
        private Timer m_Timer;

        public void Start()
        {
            // Only a process started with --noUI gets the timer; the argument is matched ignoring
            // case.
            if (Environment.GetCommandLineArgs().Any(x => string.Equals(x, "--noUI", StringComparison.OrdinalIgnoreCase)))
            {
                // The field keeps the timer referenced; an unreferenced System.Threading.Timer can
                // be collected and stop firing.
                m_Timer = new Timer(_ => CloseWithoutPortal(), null, CheckPeriod, CheckPeriod);
            }
        }

        private static void CloseWithoutPortal()
        {
            // GetProcessesByName matches the name without the .exe extension.
            if (Process.GetProcessesByName(PortalProcessName).Length == 0)
            {
                // This ends the whole process, including the thread that waits for ever.
                Environment.Exit(0);
            }
        }
    }
}
