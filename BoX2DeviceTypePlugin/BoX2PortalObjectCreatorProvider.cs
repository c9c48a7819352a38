/*
 * Creates BoX2 portal objects in three situations: for a new device, for a device imported from
 * existing project paths, and again after an object is copied. New and imported objects are marked
 * as needing a build, point at an Ix project path, and get external tools added through
 * IExternalToolService, with that path as the only argument. A copied object gets a fresh Ix path
 * and is marked for build again.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.BoX2DeviceTypePlugin.Api;
using TelriRa.BoX2DeviceTypePlugin.Brand.TelriRa;
using Assertion = TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.BoX2DeviceTypePlugin
{
    /// <summary>
    /// Exported through MEF so the portal can find this creator for BoX2Device.
    /// </summary>
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal class BoX2PortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        readonly IProjectPropertiesService m_ProjectPropertiesService;
        readonly IExternalToolService      m_ExternalToolService;

        [ImportingConstructor]
        public BoX2PortalObjectCreatorProvider(IProjectPropertiesService projectPropertiesService, IExternalToolService externalToolService)
        {
            m_ProjectPropertiesService = projectPropertiesService;
            m_ExternalToolService = externalToolService;
        }

        public Type SupportedType => typeof (BoX2Device);

        public IPortalObject Create(IDevice device)
        {
            var          boX2Device      = (BoX2Device) device;
            // A device without a PortalObjectName falls back to the brand's default BoX2 name.
            var          modifiedName    = device.PortalObjectName ?? PluginBrandTexts.DefaultBoX2Name;
            // Derived from the default Ix project name, not from the device name.
            var          ixProjectPath   = m_ProjectPropertiesService.GetRelativeNewSubprojectPath(PluginBrandTexts.DefaultIxProjectName);
            // Only the file name of this new subproject path is kept, and it becomes the portal
            // object's Name.
            var          newBoX2Path     = m_ProjectPropertiesService.GetRelativeNewSubprojectPath(modifiedName);
            BoX2PortalObject boX2PortalObject;

            boX2PortalObject = new BoX2PortalObject
            {
                Device = boX2Device,
                IsBuildRequired = true,
                IxFilePath = ixProjectPath,
                Name = Path.GetFileNameWithoutExtension(newBoX2Path),
                RelativeDataTemplateKey = string.Empty
            };

            // The tool arguments carry the same Ix path that was stored in IxFilePath.
            m_ExternalToolService.AddExternalTools(boX2PortalObject, new ExternalToolArgs {Args = new [] {ixProjectPath} });

            return boX2PortalObject;
        }

        public IPortalObject? CreateFromImport(IDevice device, string[]? projectPaths, bool absolutePath)
        {
            BoX2PortalObject boX2PortalObject;
            BoX2Device boX2Device;

            // An empty array is rejected with ArgumentNullException, the same as null.
            if (projectPaths == null || !projectPaths.Any())
            {
                throw new ArgumentNullException(nameof(projectPaths));
            }

            // pp refers to the same array as projectPaths, so the writes below change the caller's
            // array.
            var pp = projectPaths;
            if (!absolutePath)
            {
                for (var i = 0; i < pp.Length; ++i)
                {
                    var ppath = pp[i];
                    var dir = Path.GetDirectoryName(ppath);
                    var fil = Path.GetFileName(ppath);

                    Assertion.Assert.IsNotNull(dir, nameof(dir));
                    Assertion.Assert.IsNotNull(fil, nameof(dir));

                    // Keeps only the last folder name and splits on backslashes only; for example
                    // "C:\Proj\Sub\a.ixproj" gives dir "Sub" and the result "Sub\a.ixproj".
                    var splitDir = dir.Split('\\');
                    dir = splitDir[splitDir.Length - 1];

                    projectPaths[i] = Path.Combine(dir, fil!);
                }
            }

            // Only the first path is checked; any other extension returns null and no object is
            // created.
            if (Path.GetExtension(projectPaths[0]) != PluginBrandTexts.IxProjectFileExtension)
            {
                return null;
            }

            // The cast is done only after the extension check has passed.
            boX2Device = (BoX2Device) device;

            boX2PortalObject = new BoX2PortalObject
            {
                Device = boX2Device,
                IsBuildRequired = true,
                IxFilePath = projectPaths[0],
                Name = Path.GetFileNameWithoutExtension(projectPaths[0]),
                RelativeDataTemplateKey = string.Empty
            };

            m_ExternalToolService.AddExternalTools(boX2PortalObject, new ExternalToolArgs {Args = new [] {projectPaths[0] } });

            return boX2PortalObject;
        }

        public void OnCopied(IPortalObject portalObject)
        {
            // Gives the copy its own new Ix subproject path and sets it to need a build; casting
            // to the concrete types throws if the object is not a BoX2PortalObject.
            var ixProjectPath = m_ProjectPropertiesService.GetRelativeNewSubprojectPath(PluginBrandTexts.DefaultIxProjectName);

            ((BoX2PortalObject) portalObject).IxFilePath = ixProjectPath;
            ((IBuildable) portalObject).IsBuildRequired = true;
        }
    }
}
