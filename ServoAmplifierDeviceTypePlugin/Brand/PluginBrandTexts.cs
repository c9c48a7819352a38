namespace TelriRa.ServoAmplifierDeviceTypePlugin.Brand
{
    /// <summary>
    /// The branded texts of the servo amplifier plug-in.
    /// </summary>
    internal static class PluginBrandTexts
    {
        /// <summary>
        /// A const, so code built against it keeps the old text until it is rebuilt.
        /// </summary>
        public const string DefaultServoAmplifierName = "ServoAmplifier";
    }
}
