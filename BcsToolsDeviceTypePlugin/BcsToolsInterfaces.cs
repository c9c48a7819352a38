using TelriRa.AutomationPortal.Api.AutoStart;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.CoDeSysDeviceTypePlugin;
using TelriRa.CoDeSysDeviceTypePlugin.Profiles;

namespace TelriRa.BcsToolsDeviceTypePlugin
{
    /// <summary>The starter of BCS Tools.</summary>
    public interface IBCSToolsStartable : IStartable
    {
    }

    /// <summary>The CODESYS plug-in service connected to BCS Tools (which hosts the same plug-in).</summary>
    public interface IBcsToolsPluginService : IPluginService
    {
    }

    /// <summary>The settings page of BCS Tools.</summary>
    public interface IBcsToolsExternalToolSettingsProvider : IExternalToolSettingsProvider
    {
    }

    /// <summary>A controller that BCS Tools builds from a project template.</summary>
    public interface IBcsToolsBuildable : IBuildable, IHasVariables, IHaveFilePaths
    {
        /// <summary>
        /// Relative to the project folder: the builder combines it with the project path to open,
        /// save and close the project. Clean deletes the whole folder that holds it.
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// Resolved for this device to an absolute path, and read only when the project file does
        /// not exist yet.
        /// </summary>
        string ProjectTemplatePath { get; }

        /// <summary>
        /// The builder casts this to IBcsToolsDevice without a check, so it must be one.
        /// </summary>
        Device Device { get; }
    }
}

namespace TelriRa.BcsToolsDeviceTypePlugin.Profiles
{
    /// <summary>The profiles of BCS Tools.</summary>
    public interface IBcsToolsProfileService : ICodesysProfileService
    {
    }
}

namespace TelriRa.BcsToolsDeviceTypePlugin.Brand
{
    /// <summary>The texts that name the BCS Tools brand.</summary>
    public static class PluginBrandTexts
    {
        public const string BcsProductName = "BCS Tools";
        public const string BcsOpenExternalToolExceptionMessage = "BCS Tools could not be opened.";
        public const string DefaultBcsToolsProjectName = "BCSTools.project";
    }
}

namespace TelriRa.Common.Localization
{
    /// <summary>Texts of the user interface that the BCS Tools builder logs.</summary>
    internal static class UiTexts
    {
        public const string StopPerforming = "Stop performing";
    }
}
