/*
 * Creates SoftControlObject portal objects for SoftControlDevice, either new, from imported
 * project files, or after a copy. New and imported objects get an Ix path and a CODESYS path and
 * are flagged as needing a build. They then go to the external tool service with both paths as a
 * two-element argument array, the minimum length the SoftControl external tool provider acts on.
 * Copies only get new subproject paths and the build flag.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;

using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.SoftControlDeviceTypePlugin.Api;
using TelriRa.SoftControlDeviceTypePlugin.Brand;

namespace TelriRa.SoftControlDeviceTypePlugin
{
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal class SoftControlPortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        private readonly IProjectPropertiesService _projectPropertiesService;
        private readonly IExternalToolService _externalToolService;

        [ImportingConstructor]
        public SoftControlPortalObjectCreatorProvider(IProjectPropertiesService projectPropertiesService, IExternalToolService externalToolService)
        {
            _projectPropertiesService = projectPropertiesService;
            _externalToolService = externalToolService;
        }

        public Type SupportedType
        {
            get { return typeof(SoftControlDevice); }
        }

        public IPortalObject Create(IDevice device)
        {
            // get the file name and the path of the CODESYS project file
            var softControlDevice = ((SoftControlDevice)device);
            // Both subproject paths come from the project properties service, seeded with the
            // brand default Ix and CODESYS project names.
            var ixfilePath = _projectPropertiesService.GetRelativeNewSubprojectPath(PluginBrandTexts.DefaultIxProjectName);
            var codesysFilePath = _projectPropertiesService.GetRelativeNewSubprojectPath(PluginBrandTexts.DefaultCoDeSysProjectName);

            // create a new SoftControlObject and set file name anyway
            var codesysFileName = Path.GetFileNameWithoutExtension(_projectPropertiesService.GetRelativeNewSubprojectPath(device.PortalObjectName ?? PluginBrandTexts.DefaultSoftControlName));
            var softControlObject = new SoftControlObject
            {
                Device = softControlDevice,
                IsBuildRequired = true,
                IxFilePath = ixfilePath,
                CoDeSysFilePath = codesysFilePath,
                Name =  codesysFileName,
                RelativeDataTemplateKey = string.Empty
            };

            var args = new ExternalToolArgs { Args = new[] { ixfilePath, codesysFilePath } };
            _externalToolService.AddExternalTools(softControlObject, args);
            return softControlObject;
        }

        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            if (projectPaths == null)
            {
                throw new ArgumentNullException(nameof(projectPaths));
            }

            // Absolute paths are shortened in place, so the caller's array is changed. Each entry
            // keeps only its last directory and the file name, e.g. C:\Work\Plc\Main.x becomes
            // Plc\Main.x. Splitting is on backslash only.
            if (absolutePath)
            {
                var filenames = projectPaths;
                for (var i = 0; i < filenames.Length; i++)
                {
                    var provided = filenames[i];
                    var cutProvided = Path.GetDirectoryName(provided);
                    var cutNew = cutProvided.Split('\\');
                    cutProvided = cutNew[cutNew.Length - 1];
#pragma warning disable RECS0028 // Possible unintended reference comparison
                    projectPaths[i] = Path.Combine(cutProvided, Path.GetFileName(provided));
#pragma warning restore RECS0028 // Possible unintended reference comparison
                }
            }

            // The first path must carry the Ix project extension, compared case-sensitively;
            // otherwise no object is created and null is returned. At least two paths are
            // required, the second being the CODESYS project.
            if (!string.Equals(Path.GetExtension(projectPaths[0]), PluginBrandTexts.IxProjectFileExtension))
            {
                return null;
            }
            else
            {
                var softControlDevice = (SoftControlDevice)device;
                // Unlike Create, the name comes straight from the first path's file name, and the
                // data template key is not set.
                var softControlObject = new SoftControlObject
                {
                    Device = softControlDevice,
                    IsBuildRequired = true,
                    IxFilePath = projectPaths[0],
                    CoDeSysFilePath = projectPaths[1],
                    Name = Path.GetFileNameWithoutExtension(projectPaths[0])
                };
                var args = new ExternalToolArgs { Args = new[] { projectPaths[0], projectPaths[1] } };
                _externalToolService.AddExternalTools(softControlObject, args);
                return softControlObject;
            }
        }

        public void OnCopied(IPortalObject portalObject)
        {
            // A copy gets newly requested subproject paths and is flagged for rebuild; its name is
            // left as it was.
            var ixFilePath = _projectPropertiesService.GetRelativeNewSubprojectPath(PluginBrandTexts.DefaultIxProjectName);
            var codesysFilePath = _projectPropertiesService.GetRelativeNewSubprojectPath(PluginBrandTexts.DefaultCoDeSysProjectName);
            ((SoftControlObject)portalObject).IxFilePath = ixFilePath;
            ((SoftControlObject)portalObject).CoDeSysFilePath = codesysFilePath;
            ((IBuildable)portalObject).IsBuildRequired = true;
        }
    }
}
