/*
 * Declares the contract for a buildable, remotely controllable item tied to one IIxDevice,
 * carrying resolution settings, a build-required flag, a file path and a project file hash.
 */
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.IxDeviceTypePlugin.Api.Resolution;

namespace TelriRa.IxDeviceTypePlugin.Api
{
    public interface IIxBuildable : IBuildable, ISupportsRemoteControl
    {
        ResolutionSettings ResolutionSettings { get; }

        bool IsIxBuildRequired { get; set; }

        IIxDevice Device { get; }

        string FilePath { get; set; }

        string ProjectFileHash { get; set; }
    }
}
