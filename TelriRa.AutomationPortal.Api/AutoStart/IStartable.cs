using TelriRa.CommonSystemServices.IO;

namespace TelriRa.AutomationPortal.Api.AutoStart
{
    /// <summary>
    /// An external program (CODESYS, iX Developer, BCS Tools) that the portal starts and stops.
    /// </summary>
    public interface IStartable
    {
        string BrandedName { get; }

        bool IsRunning { get; }

        /// <summary>
        /// The running process, or an empty array.
        /// </summary>
        IProcess[] RunningProcesses { get; }

        /// <summary>
        /// The implementations shown return ProcessExitCode.None while nothing is tracked.
        /// </summary>
        int ExitCode { get; }

        /// <summary>
        /// Both parameters have defaults, so Start() needs no arguments.
        /// </summary>
        IProcess Start(StartOptions startOptions = StartOptions.None, string extraArguments = null);
    }
}
