/*
 * Builds CoDeSys controller portal objects from devices and is exported through MEF as an
 * IPortalObjectCreatorProvider. Create and OnCopied both derive a new subproject path from the
 * device's portal object name, falling back to a default name. CreateFromImport instead uses the
 * first imported path. Create and CreateFromImport both finish in CreateData, which fills the
 * object, marks it for building, attaches external tools and logs the creation.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CoDeSysDeviceTypePlugin.Brand;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    /// <summary>
    /// Handler for supplying CoDeSys device type instances to the portal.
    /// </summary>
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal class CoDeSysPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        private readonly IProjectPropertiesService projectPropertiesService;
        private readonly IExternalToolService externalToolService;
        private readonly ILoggerFacade logger;

        /// <summary>
        /// MEF supplies all three services when it builds the export.
        /// </summary>
        [ImportingConstructor]
        public CoDeSysPortalObjectCreatorProvider(IProjectPropertiesService projectPropertiesService, IExternalToolService externalToolService, ILoggerFacade logger)
        {
            this.projectPropertiesService = projectPropertiesService;
            this.externalToolService = externalToolService;
            this.logger = logger;
        }

        /// <inheritdoc />
        public virtual Type SupportedType
        {
            get
            {
                return typeof(CoDeSysControllerDevice);
            }
        }

        /// <inheritdoc />
        public IPortalObject Create(IDevice device)
        {
            string name = device.PortalObjectName;
            // Only null falls back to the default; an empty name is passed on as is.
            if (name == null)
            {
                name = PluginBrandTexts.DefaultCoDeSysProjectName;
            }
            var path = this.projectPropertiesService.GetRelativeNewSubprojectPath(name);
            return this.CreateData(device, path);
        }

        /// <inheritdoc />
        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            if (projectPaths == null)
            {
                throw new ArgumentNullException(ResourceStringCache.GetResourceString(17458));
            }

            // A relative path keeps only the last folder and the file name, e.g.
            // "C:\Work\Proj\Line1.project" becomes "Proj\Line1.project". This rewrites the
            // caller's array element in place.
            if (absolutePath == false)
            {
                string projectRootPath = Path.GetDirectoryName(projectPaths[0]);
                string[] tmpPath = projectRootPath.Split('\\');
                projectRootPath = tmpPath[tmpPath.Length - 1];
                projectPaths[0] = Path.Combine(projectRootPath, Path.GetFileName(projectPaths[0]));
            }

            // Only the first path is used; any further entries are ignored.
            return this.CreateData(device, projectPaths[0]);
        }

        /// <summary>
        /// Creates the requested portal object.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="filePath">The CoDeSys project file path.</param>
        /// <returns>The fully initialized portal object ready to be used.</returns>
        private IPortalObject CreateData(IDevice device, string filePath)
        {
            // A device of any other type throws InvalidCastException here.
            var controllerDevice = (CoDeSysControllerDevice)device;
            CoDeSysControllerObject newObject;
            newObject = new CoDeSysControllerObject(true);
            newObject.Device = controllerDevice;
            newObject.FilePath = filePath;

            newObject.IsBuildRequired = true;
            newObject.RelativeDataTemplateKey = controllerDevice.RelativeDataTemplateKey;
            // The object name comes from the file name without its extension, e.g.
            // "Proj\Line1.project" gives "Line1".
            newObject.Name = Path.GetFileNameWithoutExtension(filePath);
            newObject.Power = controllerDevice.Power;

            ExternalToolArgs args = new ExternalToolArgs();
            // The project file path is the sole argument handed to the external tools registered
            // for the object.
            args.Args = new string[] { filePath };

            this.externalToolService.AddExternalTools(newObject, args);

            this.logger.Info(string.Format(ResourceStringCache.GetResourceString(17441), typeof(CoDeSysControllerDevice).Name, newObject.Name, newObject.Id), ResourceStringCache.GetResourceString(17410), ResourceStringCache.GetResourceString(18322));

            return newObject;
        }

        /// <inheritdoc />
        public void OnCopied(IPortalObject portalObject)
        {
            // A copy gets a fresh subproject path instead of sharing the source's file.
            var name = portalObject.Device.PortalObjectName;
            if (name == null)
            {
                name = PluginBrandTexts.DefaultCoDeSysProjectName;
            }
            var path = this.projectPropertiesService.GetRelativeNewSubprojectPath(name);

            ((CoDeSysControllerObject)portalObject).FilePath = path;
            ((IBuildable)portalObject).IsBuildRequired = true;
        }
    }
}
