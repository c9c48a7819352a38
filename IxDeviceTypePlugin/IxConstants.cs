namespace TelriRa.IxDeviceTypePlugin
{
    /// <summary>
    /// Defines constants used throughout this <b>Neo Ix Device Type</b> plugin.
    /// </summary>
    internal static class IxConstants
    {
        /// <summary>
        /// Screen xaml file.
        /// </summary>
        public const string ScreenXamlFileName = "Screen1.xaml";
        /// <summary>
        /// Default terminal configuration file.
        /// </summary>
        public const string TerminalFileName = "Terminal.xml";
        /// <summary>
        /// Regex value matching filepath string in terminal xml.
        /// </summary>
        public const string TerminalFilePath = @"FilePath=\""(?<Name>\w+)\.\w+\""";
        /// <summary>
        /// Regex value matching screensize string in terminal xml.
        /// </summary>
        public const string TerminalScreenSize = @"ScreenSize=\""(?<Width>\d+), (?<Height>\d+)\""";
        /// <summary>
        /// Regex value matching configuration for Component tag in <b>.ix2</b> file.
        /// </summary>
        public const string IxLanguageConfigurationComponent = @"(?<1>Width=\"")\d+(?<2>\"" Height=\"")\d+(?<3>\"")";
        /// <summary>
        /// Regex value matching configuration for Visu tag in <b>.ix2</b> file.
        /// </summary>
        public const string IxLanguageConfigurationVisu = @"(?<1>ScreenSize=\"")\d+, ?\d+(?<2>\"")";
        /// <summary>
        /// Regex value matching configuration for ApplicationConfiguration tag in <b>.ix2</b> file.
        /// </summary>
        public const string IxLanguageConfigurationApplication = @"(?<1>ScreenSize=\"")\d+.\d+(?<2>\"")";
        /// <summary>
        /// Regex value matching configuration for GlobalVariables tag in <b>.ix2</b> file.
        /// </summary>
        public const string IxLanguageConfigurationGlobalVariables = @"(?<1>FilePath=\"")\w+(?<2>\.\w+\"")";
        /// <summary>
        /// Name match group.
        /// </summary>
        public const string NameGroup = @"Name";
        /// <summary>
        /// Width match group.
        /// </summary>
        public const string WidthGroup = @"Width";
        /// <summary>
        /// Height match group.
        /// </summary>
        public const string HeightGroup = @"Height";
        /// <summary>
        /// Name of controller.
        /// </summary>
        public const string ControllerName = @"Controller";
        /// <summary>
        /// Prefix to add to tag names.
        /// </summary>
        public const string IxTagPrefix = @"Application.WARP_GVL.";
    }
}
