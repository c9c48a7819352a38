using System;
namespace TelriRa.CommonSystemServices.IO
{
    /// <summary>
    /// Interface that represents a process
    /// </summary>
    public interface IProcess : IDisposable
    {
        /// <summary>
        /// Gets the ID of the process.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the name of the process.
        /// </summary>
        string ProcessName { get; }

        /// <summary>
        /// Gets a value indicating whether the process has exited
        /// </summary>
        bool HasExited { get; }

        /// <summary>
        /// Gets the value that the associated process specified when it terminated.
        /// </summary>
        int ExitCode { get; }

        /// <summary>
        /// Brings the main window of the process into the foreground.
        /// </summary>
        void BringToFront();

        /// <summary>
        /// Closes a process that has a user interface by sending a close message to its main window.
        /// </summary>
        void CloseMainWindow();

        /// <summary>
        /// Immediately stops the associated process.
        /// </summary>
        void Kill();

        /// <summary>
        /// Instructs the Process component to wait for the associated process to exit
        /// </summary>
        void WaitForExit();
    }
}
