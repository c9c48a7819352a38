/*
 * Names the elements, attributes and XPath expressions of the terminal-info document and the texts
 * used for drive and free-space values, for the members of the partial TerminalInfo class.
 */
namespace CommunicationServer.Protocols
{
    public partial class TerminalInfo
    {
        // Every node of the terminal-info document is found by its Type attribute, as NodeHelper finds nodes.
        private const string InfoElementName = "Type";
        /// <summary>
        /// This constant, the next two, and the Directory and Cab ones below all equal
        /// InfoElementName, so renaming it changes every one of them.
        /// </summary>
        private const string ValueAttributeName = InfoElementName;
        private const string TerminalInfoNodeXpath = InfoElementName;
        private const string InfoNodeXPath = InfoElementName;
        private const string InfoNodeXPathTemplate = TypeXPath;
        private const string FileNameAttribute = "Name";
        private const string FileCommandAttribute = "Command";
        private const string FileElementName = "File";
        private const string FileInformationNamePath = FileElementName;
        /// <summary>
        /// The ".//" prefix matches File elements at any depth below the context node, while
        /// FileInformationNamePath matches only direct children.
        /// </summary>
        private const string FilesPath = ".//" + FileElementName;
        private const string DirectoryElementName = "Directory";
        private const string DirectoryInformationNamePath = ".//" + DirectoryElementName;
        private const string DirectoryInformationNodeXPath = InfoElementName;
        private const string CabsElementName = "Cab";
        private const string CabPath = CabsElementName;
        private const string CabsAttributeName = InfoElementName;
        private const string LastWriteTimeAttributeName = "LastWriteTime";
        /// <summary>
        /// Backslashes on both sides let it sit between a root path and a file name without extra
        /// separators.
        /// </summary>
        private const string TemporaryFolderName = "\\Temp\\";
        private const string DriveInfoTemplate = "{0} {1}";
        private const string DriveValueSeparator = ";";
        private const string FreeSpaceInfoTemplate = "{0} GB";
        private const string DriveInfoisNotAvailable = "N/A";
    }
}
