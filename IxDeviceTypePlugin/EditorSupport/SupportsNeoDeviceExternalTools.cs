using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.CommunicationChannel;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CommonSystemServices.IO;
using TelriRa.IxDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Api.Texts;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Services;

namespace TelriRa.IxDeviceTypePlugin.EditorSupport
{
    /// <summary>
    /// Implement the external tool service IProjectService.
    /// </summary>
    internal sealed class SupportsNeoDeviceExternalTools : ISupportsExternalTools
    {
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IIxApiService _ixService;
        private readonly IFileService _fileService;
        private readonly IPortalObject _device;
        private const string StartVariable = "ix";

        private string IxDevelopPath
        {
            get
            {
                // The device must implement IIxBuildable. If it does not, reading this property
                // throws InvalidCastException, and so does Start.
                var portalObject = (IIxBuildable)_device;
                // The path is empty when either the project path or the device file path is
                // missing, so Start can reject it before touching the file system. Path.Combine
                // returns FilePath alone if it is already rooted.
                return string.IsNullOrEmpty(_projectPropertiesService.ProjectPath) || string.IsNullOrEmpty(portalObject.FilePath) ? string.Empty : Path.Combine(_projectPropertiesService.ProjectPath, portalObject.FilePath);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportsNeoDeviceExternalTools"/> class.
        /// </summary>
        /// <param name="ixService">The service to use for initializing a connection to IxDevelop.</param>
        /// <param name="fileService">The file service to use.</param>
        /// <param name="projectPropertiesService">The service for accessing the properties of the project.</param>
        /// <param name="device">The device to interact with.</param>
        public SupportsNeoDeviceExternalTools(IIxApiService ixService, IFileService fileService, IProjectPropertiesService projectPropertiesService, IPortalObject device)
        {
            _projectPropertiesService = projectPropertiesService;
            _fileService = fileService;
            _device = device;
            _ixService = ixService;
        }

        /// <summary>
        /// Gets the names of the supported external tools.
        /// </summary>
        string[] ISupportsExternalTools.Names => new[] { StartVariable };

        /// <summary>
        /// Start the supported external tools.
        /// </summary>
        /// <param name="toolName">The name of the external tool to start.</param>
        /// <returns>The process id.</returns>
        Task<int> ISupportsExternalTools.Start(string toolName)
        {
            var path = IxDevelopPath;
            // If the device project has not been generated yet, no file exists at this path. The
            // message names the device so it is clear which one needs generating.
            if (string.IsNullOrEmpty(path) || !_fileService.Exists(path))
            {
                throw new FileNotFoundException(string.Format(PluginTexts.GenerateRequired, _device.Name));
            }

            // The cast throws if the returned channel does not serve IProjectService.
            var communication = (ICommunicationChannel<IProjectService>)_ixService.GetPluginCommunicationChannelFromPath(path, true, true);
            // The project is opened before the process id is returned. The returned task has
            // already completed, so all of this work happens synchronously inside Start.
            communication.Service.OpenProject(path);
            return Task.FromResult(communication.ProcessId);
        }

        /// <summary>
        /// Get a channel for the required communication service.
        /// </summary>
        /// <typeparam name="TCommunicationApi">The communication service that we want to extract from the external tool.</typeparam>
        /// <param name="processId">The ID of the process to communicate with.</param>
        /// <returns>A channel to of the external tool.</returns>
        ICommunicationChannel<TCommunicationApi> ISupportsExternalTools.GetChannel<TCommunicationApi>(int processId)
        {
            // No lookup happens here; the process id is passed straight to the Ix service.
            return _ixService.GetService<TCommunicationApi>(processId);
        }
    }
}
