namespace TelriRa.Common.CommandLine
{
    /// <summary>
    /// Command line switches that the portal reads through <see cref="ICommandLineService.CheckSwitch"/>.
    /// </summary>
    internal static class CommandLineSwitches
    {
        /// <summary>
        /// Turns on the device editor, where custom devices are made and changed.
        /// </summary>
        public const string CustomDevice = "CustomDevice";
    }
}
