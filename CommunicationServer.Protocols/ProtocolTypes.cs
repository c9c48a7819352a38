namespace CommunicationServer.Protocols
{
    /// <summary>
    /// Kind of a framed message; the first int32 of every frame.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Values go on the wire as int32 by declaration order (0, 1, 2), so reordering or
        /// inserting members changes the protocol.
        /// </summary>
        TransferFile,
        TransferMemoryStreamFile,
        Command
    }

    /// <summary>
    /// Command and response types, written by name into the command document's Type and ResponseType attributes.
    /// </summary>
    public enum CommandTypes
    {
        /// <summary>
        /// TerminalInfo parses these by exact, case-sensitive name with Enum.Parse, so renaming a
        /// member breaks documents that are already in use.
        /// </summary>
        None,
        Response,
        TerminalInfo,
        DeleteFiles,
        TransferReady,
        FileBackup,
        FileTransfer
    }

    /// <summary>
    /// Element names (and Type attribute values) of the parts of a command document.
    /// </summary>
    public enum CommandEnum
    {
        Success,
        Error,
        UninstallCab,
        TerminalSettings,
        DirectoryInfo,
        FontLinkData
    }

    /// <summary>
    /// Where a command part keeps its data.
    /// </summary>
    public enum CommandDataType
    {
        Attribute,
        ChildNode
    }

    /// <summary>
    /// Attribute names of the command document's root.
    /// </summary>
    public static class HeaderParams
    {
        /// <summary>
        /// InformationDocument.CommandType and the TerminalInfo constructor read this root
        /// attribute.
        /// </summary>
        public const string CommandType = "Type";
    }

    /// <summary>
    /// Formats of the terminal-info file nodes.
    /// </summary>
    public static class TerminalNode
    {
        /// <summary>
        /// "s" is the sortable pattern yyyy-MM-ddTHH:mm:ss. It carries no time zone marker.
        /// </summary>
        public const string DateTimeFormat = "s";
    }

    /// <summary>
    /// Registry value names and markers of the panel runtime.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Both names are value names under the TerminalSettings key, which TerminalInfo reads for
        /// the project path and the application path.
        /// </summary>
        public const string NEOPROCESS_PATH_VALUE = RegistryHelper.DefaultProjectPath;
        public const string NEOPROCESS_GUID_VALUE = RegistryHelper.ActiveProject;
        public const string CurrentIMERegistryPath = "ControlPanel\\SIP";
        public const string CurrentIMERegistryName = "DefaultIM";
        /// <summary>
        /// AddNodeInfo matches this against a drive element's Name attribute to pick the one entry
        /// it fills.
        /// </summary>
        public const string IsSupportedNotebook = "IsSupportedNotebook";
    }
}
