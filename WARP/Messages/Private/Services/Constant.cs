namespace TelriRa.AutomationPortal.Messages.Private.Services
{
    /// <summary>
    /// The messages file of a project and the title of the Messages tool window.
    /// </summary>
    internal static class Constant
    {
        public const string MessagesFileName = "Messages.log";

        /// <summary>
        /// Two characters, a backslash and n, written in place of line breaks.
        /// </summary>
        public const string NewLineSubstituteInFile = "\\n";

        public const string MessagesPaneName = Main.ToolWindowTitles.Messages;
    }
}
