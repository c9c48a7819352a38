/*
 * Base for a service that launches one external process and tracks it in runningProcess until it
 * is stopped. Start sends separate-instance requests straight to the subclass's StartInternal
 * without recording them; otherwise it starts only when StartAutomatically is true, and it stores
 * the result under syncObject. Stop kills and disposes the tracked process under the same lock,
 * and the constructor wires Stop to the application's Exit event. RunningProcesses, IsRunning and
 * ExitCode all report on the tracked process.
 */
#region Using Directives

using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.Common.Application;
using TelriRa.CommonSystemServices.IO;
using System;
using System.Threading.Tasks;
using System.Windows;

#endregion

namespace TelriRa.AutomationPortal.Api.AutoStart
{
    public abstract class StartableBase : IStartable
    {
        /// <summary>
        /// Process from the last non-separate Start; null before any such start and after Stop.
        /// </summary>
        private IProcess runningProcess;
        /// <summary>
        /// Lock shared by Start, Stop and IsRunning so that starting and stopping the tracked
        /// process cannot interleave.
        /// </summary>
        private readonly object syncObject;
        /// <summary>
        /// Set while Start holds the lock, and cleared by Stop or when StartInternal returns null.
        /// </summary>
        private bool isStarting;

        private readonly ILoggerFacade loggerFacade;

        #region Constructors

        #region Public

        protected StartableBase(ILoggerFacade loggerFacade, IApplication application)
        {
            this.loggerFacade = loggerFacade;

            // Runs Stop when the application exits, so the tracked process is killed with it.
            application.Exit += OnApplicationExit;

            syncObject = new object();
        }

        #endregion

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// Gets the running processes of this service. Will return an empty array if it is not running.
        /// </summary>
        public IProcess[] RunningProcesses
        {
            get
            {
                // Reads the field once into a local for the check, without taking the lock.
                var process = runningProcess;
                if (process != null && !process.HasExited)
                    return new[] {runningProcess};
                return new IProcess[0];
            }
        }

        /// <summary>
        /// Gets the name of the service.
        /// </summary>
        public abstract string BrandedName { get; }

        #endregion

        /// <summary>
        /// Gets a value indicating whether the service should start automatically when the portal starts.
        /// </summary>

        protected abstract bool StartAutomatically { get; }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Runs the synchronous Start on a thread-pool thread, so the lock and StartInternal run
        /// there too.
        /// </summary>
        public Task<IProcess> StartAsync(StartOptions startOptions, string extraArguments)
        {
            return Task.Run(() => Start(startOptions, extraArguments));
        }

        /// <summary>
        /// Starts the service.
        /// </summary>
        public IProcess Start(StartOptions startOptions, string extraArguments)
        {
            var separateInstance = (startOptions & StartOptions.SeparateInstance) != 0;
            // A separate instance skips StartAutomatically and the lock and is never stored, so
            // Stop and IsRunning ignore it and the caller owns the returned process.
            if (separateInstance)
                return StartInternal(startOptions, extraArguments);

            // Returns null without starting anything when automatic start is off.
            if (!StartAutomatically)
                return null;

            // StartInternal runs inside the lock, so Stop and IsRunning wait until the start has
            // finished.
            lock (syncObject)
            {
                isStarting = true;
                runningProcess = StartInternal(startOptions, extraArguments);
                if (runningProcess == null)
                {
                    isStarting = false;
                }

                return runningProcess;
            }
        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        public void Stop()
        {
            lock (syncObject)
            {
                if (runningProcess != null)
                {
                    try
                    {
                        // Logged before Kill, so the message appears even if Kill throws.
                        loggerFacade.Info($"{BrandedName} killed.");
                        
                        runningProcess.Kill();
                    }
                    catch (InvalidOperationException e)
                    {
                        // Only InvalidOperationException is caught here; disposal is still
                        // attempted afterwards.
                        loggerFacade.Warning($"Could not kill {BrandedName} because of exception {e}");
                    }

                    try
                    {
                        runningProcess.Dispose();
                    }
                    catch (InvalidOperationException e)
                    {
                        loggerFacade.Warning($"Could not dispose {BrandedName} because of exception {e}");
                    }

                    // Cleared even after a caught Kill or Dispose failure, so the next Start
                    // begins from an empty state.
                    runningProcess = null;
                }

                isStarting = false;
            }
        }

        #endregion

        #region Protected

        /// <summary>
        /// Starts the service internally.
        /// </summary>
        protected abstract IProcess StartInternal(StartOptions startOptions, string extraArguments);

        #endregion
        
        #region Private

        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            Stop();
        }

        #endregion

        #endregion

        public bool IsRunning
        {
            get
            {
                lock (syncObject)
                {
                    // Checked under the lock so it cannot observe a Start or Stop halfway through.
                    return runningProcess != null && !runningProcess.HasExited;
                }
            }
        }

        public int ExitCode
        {
            get
            {
                var process = runningProcess;
                // Reports ProcessExitCode.None when no process is tracked, for example after Stop.
                if (process == null)
                    return ProcessExitCode.None;

                return process.ExitCode;
            }
        }

    }
}
