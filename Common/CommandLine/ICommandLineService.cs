namespace TelriRa.Common.CommandLine
{
    /// <summary>
    ///     Represents a service for reading settings from the applications command line.
    /// </summary>
    public interface ICommandLineService
    {
        /// <summary>
        ///     Gets or sets the command line arguments, without the application.
        /// </summary>
        string[] Arguments { get; set; }

        /// <summary>
        ///     Gets the file name to start with.
        /// </summary>
        string FileName { get; }

        bool CheckSwitch(string commandLineArgument);

        string GetSwitchArgumentParameter(string commandLineArgument);

        bool FirstArgumentIsPackage();
    }
}
