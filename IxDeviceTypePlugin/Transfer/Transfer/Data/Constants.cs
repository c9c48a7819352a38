namespace TelriRa.IxDeviceTypePlugin.Transfer.Transfer.Data
{
    /// <summary>
    /// The ASCII commands that the portal sends to the panels' UDP port.
    /// </summary>
    internal static class Constants
    {
        internal static class Udp
        {
            /// <summary>
            /// Asks the panels to reply; each reply starts with the same word (see ProjectTransfer.UdpReplyParser).
            /// </summary>
            public const string ConnectedTerminalsReplay = "ConnectedTerminals";

            public const string StartCommunicationServer = "StartCommunicationServer";

            public const string StopCommunicationServer = "StopCommunicationServer";

            /// <summary>
            /// {0}..{5}: year, month, day, hour, minute, second.
            /// </summary>
            public const string DateTime = "DateTime;{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}";

            public const string CloseProject = "CloseProject";

            /// <summary>
            /// Ends in a semicolon because the project path is appended directly.
            /// </summary>
            public const string StartProjectHotCommit = "StartProjectHotCommit;";

            /// <summary>
            /// Sent with the path as UTF-16 text after the unicode separator.
            /// </summary>
            public const string StartProject = "StartProject;";

            public const string IsUnicodeNameSupported = "IsUnicodeNameSupported";

            /// <summary>
            /// {0}: whether the project starts after the reboot.
            /// </summary>
            public const string RebootTerminal = "RebootTerminal;{0}";

            /// <summary>
            /// The font file name is appended after the semicolon.
            /// </summary>
            public const string IMEFontFileName = "IMEFontFileName;";
        }
    }
}
