/*
 * Holds the fixed texts of the iX project build and transfer: messages with their headers, log
 * categories and sources, deploy file and folder names, driver, station and tag name parts, and
 * the portal and iX data type names. Some values are taken from IxBuilderConstants and
 * IxConstants, so changing those changes these too.
 */
namespace TelriRa.IxDeviceTypePlugin
{
    /// <summary>
    /// Texts and names of the iX project builder: messages, drivers, tags and the map of portal to iX data types.
    /// </summary>
    internal static class Texts
    {
        public const string AddTagsMessageFormat = "Adding {0} tags";
        public const string AddTagsMessageHeader = "Tags";
        public const string BuildOpenProjectLogCategory = "Build";
        public const string BuildOpenProjectLogSource = "IxProjectBuilder";
        public const string BuildStepCompileMessage = "Compiling the iX project";
        public const string BuildStepMessageHeader = "Build";
        public const string BuildStepSaveMessage = "Saving the iX project";
        public const string CompilingHmi = " with its controller connections";
        /// <summary>
        /// With a panel named HMI1 and CompilingHmi as {1}, this reads "Building the iX project of
        /// HMI1 with its controller connections"; the leading space of CompilingHmi makes the join.
        /// </summary>
        public const string CompilingProjectFormat = "Building the iX project of {0}{1}";
        public const string ControllerResultLogCategory = "Build";
        public const string ControllerResultLogSource = "Controllers";
        public const string DebugMessageHeader = "Build";
        public const string DeployFailedMessage = "The deploy failed";
        public const string DeployFileName = "Project.zip";
        public const string DeployMessageHeader = "Deploy";
        public const string DeployOutputFolder = "Output";
        public const string ProjectDirectoryExistsFormat = "The folder {0} exists but holds no iX project";
        public const string ProjectFileSearchPattern = "*.neo";
        public const string RemoveTagsMessageFormat = "Removing tag {0}";
        public const string RemoveTagsMessageHeader = "Tags";
        public const string RetrieveFailedMessage = "The retrieve failed";
        public const string RetrieveMessageHeader = "Retrieve";
        public const string RetrieveOverwriteCaption = "Retrieve";
        public const string RetrieveOverwriteQuestion = "The iX project on disk will be replaced by the one on the panel. Continue?";
        public const string HashByteSeparator = "-";

        public const string DefaultDriverName = IxBuilderConstants.DemoDriverName;
        public const string SoftControlDriverName = IxBuilderConstants.SoftControlDriverName;
        public const string DriverProgIdSuffix = ".1";
        public const string StationProtocolName = "IP-C50_Slave";
        public const string StationAddressSeparator = "#";

        /// <summary>
        /// Both names hold IxConstants.IxTagPrefix, so either can be used and they cannot diverge.
        /// </summary>
        public const string TagPrefix = IxConstants.IxTagPrefix;
        public const string IxTagPrefix = IxConstants.IxTagPrefix;
        /// <summary>
        /// {0} takes a prefix and {1} a name, joined with no separator: a prefix P and the name
        /// Speed give PSpeed.
        /// </summary>
        public const string IxTagNameFormat = "{0}{1}";
        public const string GeneratedTagMarker = "WARP_GVL_";
        public const string TagControllerName = IxConstants.ControllerName;

        /// <summary>
        /// The letter in each name pairs portal types with the iX type of the same letter: UINT and
        /// WORD (C1, C2) go with UINT16 (IxDataTypeC), and the four G types go with UINT32.
        /// </summary>
        public const string VariableTypeA1 = "BOOL";
        public const string VariableTypeA2 = "BIT";
        public const string VariableTypeB1 = "INT";
        public const string VariableTypeC1 = "UINT";
        public const string VariableTypeC2 = "WORD";
        public const string VariableTypeD1 = "DINT";
        public const string VariableTypeE1 = "REAL";
        public const string VariableTypeF1 = "LREAL";
        public const string VariableTypeG1 = "UDINT";
        public const string VariableTypeG2 = "DWORD";
        /// <summary>
        /// TIME and TOD are grouped with the unsigned 32-bit types, so in this table they share
        /// UINT32 with UDINT and DWORD.
        /// </summary>
        public const string VariableTypeG3 = "TIME";
        public const string VariableTypeG4 = "TOD";
        public const string VariableTypeH1 = "STRING";
        public const string VariableTypeH2 = "WSTRING";
        /// <summary>
        /// BIT and STRING appear on both sides with the same spelling, so for those types the name
        /// does not change.
        /// </summary>
        public const string IxDataTypeA = "BIT";
        public const string IxDataTypeB = "INT16";
        public const string IxDataTypeC = "UINT16";
        public const string IxDataTypeD = "INT32";
        public const string IxDataTypeE = "FLOAT";
        public const string IxDataTypeF = "DOUBLE";
        public const string IxDataTypeG = "UINT32";
        public const string IxDataTypeH = "STRING";
    }
}
