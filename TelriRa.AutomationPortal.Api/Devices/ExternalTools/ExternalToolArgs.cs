namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    /// <summary>
    ///     Arguments to be used when starting an external tool
    /// </summary>
    public class ExternalToolArgs : IExternalToolArgs
    {
        /// <summary>
        /// Null until set; the caller's array is stored as given, so later edits to it show through
        /// here.
        /// </summary>
        private string[] args;

        /// <summary>
        ///     Arguments
        /// </summary>
        public string[] Args
        {
            get { return args; }
            set { args = value; }
        }
    }
}
