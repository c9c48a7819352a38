using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Runtime.InteropServices;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.CommonSystemServices.IO
{
    /// <summary>
    /// Concrete implementation of IProcessService
    /// </summary>
    [Export(typeof(IProcessService))]
    public class ProcessService : IProcessService
    {
        /// <summary>
        /// Start a process with a supplied ProcessStartInfo
        /// </summary>
        /// <param name="startInfo">process information</param>
        /// <returns>Process object wrapped in an interface</returns>
        IProcess IProcessService.Start(ProcessStartInfo startInfo)
        {
            // The assertion runs before Process.Start, so a null startInfo never reaches it.
            Assert.IsNotNull(startInfo, ExceptionAssertionMessages.ArgumentCannotBeNull);

            // heads-up: System.Diagnostics.Process is not the one implementing IProcess
            //           Implementation is done by ProcessWrapper which is returned as IProcess.
            return new ProcessWrapper(Process.Start(startInfo));
        }
    }

    /// <summary>
    /// Wrapper and abstraction of a Process object
    /// 
    /// Wraps a System.Diagnostics.Process object and provides an
    /// interface the user can use to interface from
    /// </summary>
    public class ProcessWrapper : IProcess, IDisposable
    {
        private readonly Process cp;

        /// <summary>
        /// Process.Start can return null when no new process is started, so every member guards
        /// against a null process.
        /// </summary>
        public ProcessWrapper(Process process)
        {
            cp = process;
        }

        /// <summary>
        /// Gets the Process ID or PID of the process
        /// </summary>
        /// <remarks>Wraps System.Diagnostics.Process.Id</remarks>
        public int Id
        {
            get
            {
                if (cp != null)
                {
                    return cp.Id;
                }
                else
                {
                    // 0 means no process is wrapped.
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets the name of the process
        /// </summary>
        /// <remarks>Wraps System.Diagnostics.Process.ProcessName</remarks>
        public string ProcessName
        {
            get
            {
                var processName = cp != null ? cp.ProcessName : null;
                return processName ?? string.Empty;
            }
        }

        /// <summary>
        /// Returns whether the process has exited
        /// </summary>
        public bool HasExited
        {
            get
            {
                // With no wrapped process, the process is reported as already exited.
                return cp == null || cp.HasExited;
            }
        }

        /// <summary>
        /// Returns the exit code of the stopped process.
        /// 
        /// In the case where HasExited is false, this method
        /// returns the value defined in ProcessExitCode.None
        /// </summary>
        /// <seealso cref="ProcessExitCode.None"/>
        public int ExitCode
        {
            get
            {
                // Process.ExitCode throws InvalidOperationException before the process exits, so
                // ExitCode is only read after HasExited is true.
                if (cp != null && cp.HasExited)
                {
                    return cp.ExitCode;
                }
                return ProcessExitCode.None;
            }
        }

        /// <summary>
        /// Invokes P/Invoke SetForegroundWindow on the main window handle
        /// </summary>
        /// <remarks>
        /// BringToFront listens to the <see cref="Process.WaitForInputIdle()"/> and will not
        /// bring the process to the foreground until the message loop has started.
        /// </remarks>
        public void BringToFront()
        {
            // WaitForInputIdle blocks until the message loop is idle. It throws
            // InvalidOperationException for a process that has no graphical interface.
            if (cp != null && cp.WaitForInputIdle())
            {
                SetForegroundWindow(cp.MainWindowHandle);
            }
        }

        /// <summary>
        /// Sets the CloseMainWindow() method on the System.Diagnostics.Process wrapped by this abstraction
        /// </summary>
        public void CloseMainWindow()
        {
            if (cp != null)
            {
                cp.CloseMainWindow();
            }
        }

        /// <summary>
        /// Accesses the Kill() method on the System.Diagnostics.Process wrapped by this abstraction.
        /// 
        /// Catches InvalidOperationException (for Win32 purposes), but otherwise silently discards
        /// the exception. Implications: if the process is not just yet possible to kill, it is not killed.
        /// </summary>
        public void Kill()
        {
            if (cp != null)
            {
                try
                {
                    // A process can still exit between this check and Kill. The catch below covers
                    // that case.
                    if (!cp.HasExited)
                    {
                        cp.Kill();
                    }
                }
                catch (InvalidOperationException)
                {
                    // Reserved for Win32 purposes, mainly when
                    // no process is associated with this component.
                }
            }
        }

        /// <summary>
        /// P/Invoke of SetForegroundWindow bringing a process window to the foreground.
        /// </summary>
        /// <param name="hWnd">Window handle of the process main window</param>
        /// <returns>Whether the function succeeded in bringing the window to the foreground or not</returns>
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Blocking function returning when the operating system reports the process being finnished.
        /// </summary>
        /// <remarks>
        /// Wraps the System.Diagnostics.Process.WaitForExit() method
        /// </remarks>
        public void WaitForExit()
        {
            if (cp != null)
            {
                // There is no timeout, so this blocks until the process ends.
                cp.WaitForExit();
            }
        }
        
        /// <summary>
        /// Wraps the <see cref="System.Diagnostics.Process.Dispose"/> method from the wrapped
        /// <see cref="System.Diagnostics.Process"/> object.
        /// </summary>
        public void Dispose()
        {
            if (cp != null)
            {
                // This only releases the Process handle. It does not stop a running process.
                cp.Dispose();
            }
        }
    }
}
