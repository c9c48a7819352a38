/*
 * Creates IxPanelObject portal objects for IxDevice devices. Create and CreateFromImport each work
 * out a project file path and then pass it to CreateIxDevicePanelObject. That method builds the
 * panel object, marks it as needing a build, sets the WinCe6 platform and the device's resolution,
 * and names it after the file. It then registers external tools with the path as their argument
 * and logs the addition. OnCopied gives a copied object a fresh subproject path and marks it for
 * rebuilding.
 */
namespace TelriRa.IxDeviceTypePlugin
{
    using System;
    using TelriRa.AutomationPortal.Api.Builder;
    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.Api.Project;
    using TelriRa.IxDeviceTypePlugin.Api.Resolution;
    using TelriRa.IxDeviceTypePlugin.Brand;
    using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
    using System.ComponentModel.Composition;
    using System.IO;
    using TelriRa.AutomationPortal.Api.Logging;

    /// <summary>
    /// Creates a new Panel and an Project depending on what <see cref="IDevice" /> that is passed
    /// </summary>
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal class IxPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        private readonly IProjectPropertiesService projectPropertiesService;
        private readonly IExternalToolService externalToolService;
        private readonly ILoggerFacade logger;

        [ImportingConstructor]
        public IxPortalObjectCreatorProvider(IProjectPropertiesService projectPropertiesService, IExternalToolService externalToolService, ILoggerFacade logger)
        {
            this.projectPropertiesService = projectPropertiesService;
            this.externalToolService = externalToolService;
            this.logger = logger;
        }

        public Type SupportedType
        {
            get
            {
                return typeof(IxDevice);
            }
        }

        public IPortalObject Create(IDevice device)
        {
            // A device without a portal object name falls back to the brand's default project
            // name. The properties service then turns that name into a relative path for a new
            // subproject.
            var name = device.PortalObjectName ?? PluginBrandTexts.DefaultIxProjectName;
            var fileName = this.projectPropertiesService.GetRelativeNewSubprojectPath(name);
            return this.CreateIxDevicePanelObject(device, fileName);
        }

        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            if (projectPaths == null)
            {
                throw new ArgumentNullException("projectPath cannot be null");
            }

            // For a non-absolute import, only the immediate parent folder and the file name are
            // kept, for example "C:\Work\Proj\App.ixp" becomes "Proj\App.ixp". The caller's array
            // is rewritten in place.
            if (!absolutePath)
            {
                string folderPath = Path.GetDirectoryName(projectPaths[0]);
                string folderName = folderPath.Split('\\')[folderPath.Split('\\').Length - 1];
                projectPaths[0] = Path.Combine(folderName, Path.GetFileName(projectPaths[0]));
            }

            // Only the first path is used. Any further entries in projectPaths are ignored.
            return this.CreateIxDevicePanelObject(device, projectPaths[0]);
        }

        public void OnCopied(IPortalObject portalObject)
        {
            var name = portalObject.Device.PortalObjectName ?? PluginBrandTexts.DefaultIxProjectName;
            // The copy gets its own new subproject path instead of sharing the source's file.
            // Setting IsBuildRequired then forces the copy to be built again.
            var newPath = this.projectPropertiesService.GetRelativeNewSubprojectPath(name);
            ((IxPanelObject)portalObject).FilePath = newPath;
            ((IBuildable)portalObject).IsBuildRequired = true;
        }

        private IPortalObject CreateIxDevicePanelObject(IDevice device, string projectPath)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            // Throws InvalidCastException for any device that is not an IxDevice.
            var ixDevice = (IxDevice)device;

            var ixProjectObject = new IxPanelObject
            {
                FilePath = projectPath,
                IsBuildRequired = true,
                Platform = Api.IxPlatformType.WinCe6
            };

            ixProjectObject.Device = ixDevice;
            // The object is named after the file without its extension, so "Proj\App.ixp" gives
            // "App".
            ixProjectObject.Name = Path.GetFileNameWithoutExtension(projectPath);

            ixProjectObject.ResolutionSettings = new ResolutionSettings
            {
                Resolution = ixDevice.Resolution,
            };

            // This runs after Device is set because providers such as IxExternalToolProvider read
            // portalObject.Device to reach its ExternalTools list. The project path is passed as
            // the single tool argument.
            this.externalToolService.AddExternalTools(
                ixProjectObject,
                new ExternalToolArgs { Args = new[] { projectPath } });
            this.logger.Info($"Adding the default {typeof(IxPanelObject).Name} named {ixProjectObject.Id}.", "IxPortalObjectCreatorProvider", "UserEIO");
            return ixProjectObject;
        }
    }
}
