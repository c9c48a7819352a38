namespace TelriRa.CommonSystemServices.IO
{
    /// <summary>
    /// Collection of process exit codes to ensure proper
    /// return codes for processes being used by the application
    /// </summary>
    public static class ProcessExitCode
    {
        /// <summary>
        /// Default exit value for processes that have no
        /// reason for exiting/terminating on their own
        /// 
        /// Value: -1i (same as process.Kill() terminating a process)
        /// </summary>
        public static int None
        {
            // Exposed as properties, not constants, so other assemblies read these values at run
            // time instead of compiling them in. UserCancelledIxStart's 0x1CBE is 7358 in decimal.
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// Value: 7358i (ASCII art is important)
        /// 
        /// Used by installers (also known as 'setup'), the UI will attempt to handle this silently due to unknown nature of the reason
        /// </summary>
        public static int UserCancelledIxStart
        {
            // See Setup project, the value is embedded into the setup procedure
            get { return 0x1CBE; }
        }
    }
}
