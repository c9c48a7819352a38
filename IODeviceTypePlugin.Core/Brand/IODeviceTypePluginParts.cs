namespace TelriRa.IODeviceTypePlugin.Brand
{
    /// <summary>
    /// The branded texts of the IO plug-in.
    /// </summary>
    public static class PluginBrandTexts
    {
        public const string DefaultIOName = "IO";
    }
}

namespace TelriRa.IODeviceTypePlugin
{
    /// <summary>
    /// The messages of the IO plug-in.
    /// </summary>
    internal static class Strings
    {
        public const string InvalidDeviceType = "The device is not of type {0}.";
    }

    /// <summary>
    /// The names and indexes of the default slot struct entries.
    /// </summary>
    internal static class Const
    {
        public const string Input = "Input";
        public const string Output = "Output";
        /// <summary>
        /// These texts become part of channel names such as Channel_InputDiagnostics_0, so changing
        /// them renames channels.
        /// </summary>
        public const string InputDiagnosticsSingleTask = "InputDiagnostics";
        public const string InputOutputDiagnosticsSingleTask = "InputOutputDiagnostics";
        /// <summary>
        /// Text, as SlotStructEntry indexes are strings; the diagnostics word takes index 0.
        /// </summary>
        public const string DiagnosticsIndex = "0";
    }

    public partial class BooleanConverter<T>
    {
        /// <summary>
        /// Converts a boolean to the true or false value.
        /// </summary>
        public virtual object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed true gives True; false, null or any non-bool gives False.
            return value is bool b && b ? this.True : this.False;
        }
    }

    internal partial class IOPortalObjectCreatorProvider
    {
        public AutomationPortal.Api.Data.IPortalObject CreateFromImport(AutomationPortal.Api.Devices.IDevice device, string[] projectPaths, bool absolutePath)
        {
            // Import is not supported; every call throws.
            throw new System.NotSupportedException();
        }
    }
}
