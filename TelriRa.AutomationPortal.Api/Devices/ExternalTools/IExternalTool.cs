/*
 * Contract for an external tool tied to a buildable of a supported type. It reports its open,
 * project and build states, opens asynchronously and closes synchronously.
 */
using System;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Builder;

namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    public interface IExternalTool
    {
        string Name { get; }

        bool IsOpen { get; }

        bool ProjectCreated { get; }

        string IconImageSource { get; set; }

        Type SupportedBuildableType { get; }

        bool IsBuildRequired { get; }

        IBuildable Buildable { get; }

        Task OpenAsync();

        void Close();
    }
}
