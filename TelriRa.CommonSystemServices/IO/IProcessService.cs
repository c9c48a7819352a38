using System.Diagnostics;

namespace TelriRa.CommonSystemServices.IO
{
    /// <summary>
    /// Interface that represents a process service
    /// </summary>
    public interface IProcessService
    {
        /// <summary>
        /// Start a process
        /// </summary>
        /// <param name="startInfo">Start information of the process to start</param>
        /// <returns>IProcess reference or null if process was not started</returns>
        IProcess Start(ProcessStartInfo startInfo);
    }
}
