using System;
using TelriRa.AutomationPortal.Api.AutoStart;
using TelriRa.AutomationPortal.Api.CommunicationChannel;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Services;

namespace TelriRa.IxDeviceTypePlugin.Api
{
    /// <summary>
    /// The portal's connection to iX Developer: finds or starts iX and hands out channels to its project service.
    /// </summary>
    public interface IIxApiService
    {
        event EventHandler<DeployResult> TransferCompleted;

        bool IsExternalProcessRunning { get; }

        /// <summary>
        /// A channel to an iX that is already open.
        /// </summary>
        IIxApiCommunicationChannel GetOpenIxApiCommunicationChannel();

        /// <summary>
        /// A channel to the iX that has <paramref name="fullPath"/> open; otherwise one iX is reused (saved first when
        /// <paramref name="saveIx"/>, else its project closed) when <paramref name="reuseIx"/>, or iX is started.
        /// </summary>
        IIxApiCommunicationChannel GetPluginCommunicationChannelFromPath(string fullPath, bool reuseIx, bool saveIx);

        IIxApiCommunicationChannel GetOpenIxCommunicationChannelFromPath(string path);

        /// <summary>
        /// A typed channel to a service of the process with the given id.
        /// </summary>
        ICommunicationChannel<TCommunicationApi> GetService<TCommunicationApi>(int processId);
    }

    /// <summary>
    /// A channel to iX Developer's <see cref="IProjectService"/>.
    /// </summary>
    public interface IIxApiCommunicationChannel : ICommunicationChannel<IProjectService>
    {
    }

    /// <summary>
    /// Starts iX Developer.
    /// </summary>
    public interface IIxStartable : IStartable
    {
    }

    /// <summary>
    /// Creates the <see cref="IxExternalTool"/> of an iX buildable.
    /// </summary>
    public interface IIxExternalToolProvider
    {
        IxExternalTool Provide(IIxBuildable buildable, IExternalToolArgs args);
    }

    /// <summary>
    /// The iX page of the external-tool settings.
    /// </summary>
    public interface IIxExternalToolSettingsProvider
    {
    }
}

namespace TelriRa.IxDeviceTypePlugin.Api.Import
{
    /// <summary>
    /// Imports an existing iX project; the BoX2 and SoftControl importers use it too.
    /// </summary>
    public interface IIxExternalProjectImporter : TelriRa.AutomationPortal.Api.Import.IExternalProjectImporter
    {
        /// <summary>
        /// The project file extension this importer handles.
        /// </summary>
        string SupportedExtension { get; }
    }
}
