/*
 * Imports an external CoDeSys project file by copying it into the portal project folder, at the
 * file path stored on the target object. CanImport picks files by extension, and
 * OpenFileDialogFilter builds the matching file-dialog filter from the same extension text.
 * ImportAsync and AllProjectsGenerated both build the destination as the project folder joined
 * with the object's FilePath. So after a successful import, AllProjectsGenerated reports true for
 * that object.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Import;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Brand;

namespace TelriRa.CoDeSysDeviceTypePlugin.Import
{
    [Export(typeof(IExternalProjectImporter))]
    [Export(typeof(ICoDeSysProjectImporter))]
    public class CoDeSysProjectImporter : IExternalProjectImporter, ICoDeSysProjectImporter
    {
        readonly IFileService _fileService;
        readonly IProjectPropertiesService _projectPropertiesService;

        [ImportingConstructor]
        public CoDeSysProjectImporter(IFileService fileService, IProjectPropertiesService projectPropertiesService)
        {
            _fileService = fileService;
            _projectPropertiesService = projectPropertiesService;
        }

        public Type SupportedType => typeof(CoDeSysControllerDevice);

        /// <summary>
        /// The filter has the form "description (ext)|*ext": display text before the bar, wildcard
        /// pattern after it.
        /// </summary>
        public string OpenFileDialogFilter =>
            PluginBrandTexts.CoDeSysProjectFiles +
            " (" +
            PluginBrandTexts.CoDeSysProjectExtension +
            ")|*" +
            PluginBrandTexts.CoDeSysProjectExtension;

        public string SupportedExtension => PluginBrandTexts.CoDeSysProjectExtension;

        public async Task ImportAsync(IPortalObject portalObject, string projectPath)
        {
            // The cast throws InvalidCastException for portal objects that do not implement
            // ICoDeSysBuildable.
            var buildable = (ICoDeSysBuildable)portalObject;
            var destinationPath = Path.Combine(_projectPropertiesService.ProjectPath, buildable.FilePath);
            await _fileService.CopyAsync(projectPath, destinationPath, false);
        }

        public bool CanImport(string projectPath)
        {
            // Null, empty or whitespace paths throw instead of returning false, as does a path
            // with no extension.
            if (string.IsNullOrWhiteSpace(projectPath))
            {
                throw new ArgumentNullException(nameof(projectPath));
            }

            var extension = Path.GetExtension(projectPath);
            if (string.IsNullOrWhiteSpace(extension))
            {
                throw new ArgumentException("Invalid file path specified.", nameof(projectPath));
            }

            // Path.GetExtension keeps the leading dot, and Equals here is ordinal and
            // case-sensitive. A file whose extension differs only in letter case is rejected.
            return extension.Equals(SupportedExtension);
        }

        public bool AllProjectsGenerated(IPortalObject portalObject)
            => File.Exists(Path.Combine(_projectPropertiesService.ProjectPath, ((ICoDeSysBuildable)portalObject).FilePath));
    }
}
