/*
 * Imports an external HMI project into the portal project by copying the entire folder that holds
 * the chosen project file into a folder under the portal project path, then repointing the
 * object's FilePath at the copied file. The target folder is derived from the object's existing
 * FilePath, so that path must already be set before ImportAsync runs. CanImport decides by file
 * extension alone, and AllProjectsGenerated only checks that the file named by FilePath exists
 * under the project path.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.CommonSystemServices.IO;
using TelriRa.IxDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Brand;

namespace TelriRa.IxDeviceTypePlugin.Import
{
    /// <summary>
    /// Importer that imports HMI project files.
    /// </summary>
    [Export(typeof(Api.Import.IIxExternalProjectImporter))]
    [Export(typeof(AutomationPortal.Api.Import.IExternalProjectImporter))]
    public class IxProjectImporter : AutomationPortal.Api.Import.IExternalProjectImporter, Api.Import.IIxExternalProjectImporter
    {
        /// <summary>
        /// Supplies the folder copy used by ImportAsync.
        /// </summary>
        private readonly IFileService _fileService;
        /// <summary>
        /// Supplies the portal project root that both the copy target and the existence check are
        /// resolved against.
        /// </summary>
        private readonly IProjectPropertiesService _projectPropertiesService;

        /// <summary>
        /// Initializes a new instance of the <see cref="IxProjectImporter" /> class.
        /// </summary>
        [ImportingConstructor]
        public IxProjectImporter(IFileService fileService, IProjectPropertiesService projectPropertiesService)
        {
            _fileService = fileService;
            _projectPropertiesService = projectPropertiesService;
        }

        /// <inheritdoc />
        public Type SupportedType => typeof(IxDevice);

        /// <inheritdoc />
        public string OpenFileDialogFilter => $"{PluginBrandTexts.HMIProjectFiles} (*{PluginBrandTexts.IxProjectFileExtension})|*{PluginBrandTexts.IxProjectFileExtension}";

        /// <inheritdoc />
        public string SupportedExtension => PluginBrandTexts.IxProjectFileExtension;

        /// <inheritdoc />
        public async Task ImportAsync(IPortalObject portalObject, string projectPath)
        {
            // Throws InvalidCastException if the portal object does not implement IIxBuildable.
            var pluginObject = (IIxBuildable)portalObject;

            // Keeps the object's current folder. For example, with ProjectPath "C:\P" and FilePath
            // "Panel1\Old.ext", the target is "C:\P\Panel1".
            DirectoryInfo directory = new DirectoryInfo(Path.Combine(_projectPropertiesService.ProjectPath, Path.GetDirectoryName(pluginObject.FilePath)));
            // Every file in the selected project's folder is copied, not just the project file.
            var sourcePath = Path.GetDirectoryName(projectPath);

            await _fileService.CopyAllFilesAsync(sourcePath, directory.FullName, false);

            // Stores a relative path made of the target folder's last segment and the imported
            // file name, for example "Panel1\New.ext".
            pluginObject.FilePath = Path.Combine(directory.Name, Path.GetFileName(projectPath));
        }

        /// <inheritdoc />
        public bool CanImport(string projectPath)
        {
            // A null or blank path throws rather than returning false.
            if (string.IsNullOrWhiteSpace(projectPath))
            {
                throw new ArgumentNullException(nameof(projectPath));
            }

            var extension = Path.GetExtension(projectPath);
            if (string.IsNullOrWhiteSpace(extension))
            {
                throw new ArgumentException("Extension is missing for project path", nameof(projectPath));
            }

            // string.Equals is ordinal and case-sensitive here, so ".EXT" does not match ".ext".
            return extension.Equals(SupportedExtension);
        }

        /// <inheritdoc />
        public bool AllProjectsGenerated(IPortalObject portalObject) => File.Exists(Path.Combine(_projectPropertiesService.ProjectPath, ((IIxBuildable)portalObject).FilePath));
    }
}
