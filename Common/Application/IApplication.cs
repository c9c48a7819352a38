using System;
using System.Windows;

namespace TelriRa.Common.Application
{
    /// <summary>
    /// The running application: its version, its exit and its shutdown.
    /// </summary>
    public interface IApplication
    {
        Version Version { get; }

        event ExitEventHandler Exit;

        void Shutdown();

        /// <summary>
        /// Lets callers tell a shutdown already in progress from normal running.
        /// </summary>
        bool IsShuttingDown { get; }
    }
}
