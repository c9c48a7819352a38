namespace GenericDeviceTypePlugin
{
    /// <summary>
    /// The fixed names of a generic CODESYS slave: its two slots (a slot is an input when its name holds "Input")
    /// and the project subfolder its image and device description are copied to.
    /// </summary>
    internal static class Default
    {
        public const string InputsSlotName = "Inputs";
        public const string OutputsSlotName = "Outputs";
        public const string RelativeProjectDirName = "Files";
    }
}
