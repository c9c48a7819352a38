/*
 * Opens and saves a project made of one settings file plus a set of imported serialized files,
 * each stored under its own FileName in the project directory. Opening reads the settings first
 * and asks the user to confirm when the stored version differs from the application version; if
 * the user declines, the start stage is shown and no serialized file is loaded. Otherwise every
 * serialized file is loaded in ascending Priority order, and saving writes the settings first,
 * then the files in descending Priority order. The project properties service holds the loaded
 * version, the version-match flag and the page size that load sets and save reads back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Ribbon;
using TelriRa.Brand;
using TelriRa.CommonSystemServices.Assertion;
using TelriRa.CommonSystemServices.IO;
using TelriRa.Common.Application;
using Cinch;
using TelriRa.Rosetta.Repository;

namespace TelriRa.AutomationPortal.Project.Private.Services
{
    [Export(typeof(IProjectParser))]
    internal class ProjectParser : IProjectParser
    {
        private readonly IApplication application;
        private readonly IFileService fileService;
        private readonly IExtraTypesImportingSerializationService serializationService;
        private readonly IMessageBoxService messageBoxService;
        private readonly IBackstageService backstageService;
        private readonly IProjectPropertiesService projectPropertiesService;

        private readonly IEnumerable<ISerializedFile> serializedFiles;

        [ImportingConstructor]
        public ProjectParser(
            IApplication application,
            IFileService fileService,
            IExtraTypesImportingSerializationService serializationService,
            [ImportMany] IEnumerable<ISerializedFile> serializedFiles,
            IMessageBoxService messageBoxService,
            IBackstageService backstageService,
            IProjectPropertiesService projectPropertiesService)
        {
            this.application = application;
            this.fileService = fileService;
            this.serializationService = serializationService;
            // OrderBy is deferred, so the sort runs again on each enumeration; it is stable, so
            // files with equal Priority keep their import order.
            this.serializedFiles = serializedFiles.OrderBy(file => file.Priority);
            this.messageBoxService = messageBoxService;
            this.backstageService = backstageService;
            this.projectPropertiesService = projectPropertiesService;
        }

        public async Task OpenProjectAsync(string projectFilePath)
        {
            // Only the path string is checked here; a missing file surfaces from the deserializer.
            Assert.IsNotNullOrWhiteSpace(projectFilePath, ELRepository.GetString(19887));

            // Declining the version prompt leaves the current state untouched and returns to the
            // start stage.
            if (!await LoadProjectSettingsAsync(projectFilePath))
            {
                backstageService.OpenStartStage();
                return;
            }

            // Serialized files are resolved next to the project file, e.g. C:\P\demo.ext gives
            // C:\P as the directory for every file.
            var directory = Path.GetDirectoryName(projectFilePath);

            // Files load one at a time, so an exception from one file stops all later files from
            // loading.
            foreach(var serializedFile in serializedFiles)
                await LoadFileAsync(serializedFile, directory);
        }

        public async Task SaveProjectAsync(string projectDirectoryPath, string projectName)
        {
            Assert.IsNotNullOrWhiteSpace(projectDirectoryPath, ELRepository.GetString(19967));
            Assert.IsNotNullOrWhiteSpace(projectName, ELRepository.GetString(19967));

            // The settings file is written before any serialized file, named projectName plus the
            // brand project extension.
            await SaveProjectSettingsAsync(projectDirectoryPath, projectName);

            // Save serialized files
            foreach (var file in serializedFiles.Reverse())
                await SaveFileAsync(file, projectDirectoryPath);
        }

        private async Task<bool> LoadProjectSettingsAsync(string projectFilePath)
        {
            var settings = await serializationService.DeserializeAsync<ProjectSettings>(projectFilePath);
            // A newer project version and an older one each get their own confirmation prompt;
            // equal versions open without asking.
            if (settings.Version > application.Version)
            {
                if (messageBoxService.ShowYesNo(string.Format(ELRepository.GetString(19983), settings.Version, application.Version), CustomDialogIcons.Question) != CustomDialogResults.Yes)
                    return false;
            }
            else if (settings.Version < application.Version && messageBoxService.ShowYesNo(string.Format(ELRepository.GetString(20110), settings.Version, application.Version), CustomDialogIcons.Question) != CustomDialogResults.Yes)
                return false;

            // These properties are only set after the version check passes, so a declined open
            // keeps the previous values.
            projectPropertiesService.LoadedVersion = settings.Version;
            projectPropertiesService.HasMatchingProjectVersion = settings.Version == application.Version;
            projectPropertiesService.PageWidth = settings.WorkspaceWidth;
            projectPropertiesService.PageHeight = settings.WorkspaceHeight;

            return true;
        }

        private async Task SaveProjectSettingsAsync(string projectDirectoryPath, string projectName)
        {
            // Remember up to date project settings
            var settings = CreateProjectSettings();
            // For directory C:\P and name demo this yields C:\P\demo plus the project extension.
            var projectFilePath = Path.Combine(projectDirectoryPath, projectName + ApplicationBrandTexts.ProjectFileExtension);

            // Changes were made so the version number has been updated
            projectPropertiesService.HasMatchingProjectVersion = true;

            await serializationService.SerializeAsync(projectFilePath, settings);
        }

        private async Task SaveFileAsync(ISerializedFile file, string projectDirectoryPath)
        {
            var projectFilePath = Path.Combine(projectDirectoryPath, file.FileName);

            // FileMode.Create replaces any existing file, so stale content from an earlier save
            // does not remain.
            using (var stream = fileService.GetFileStream(projectFilePath, FileMode.Create))
                await file.SaveAsync(stream);
        }

        private async Task LoadFileAsync(ISerializedFile file, string projectDirectoryPath)
        {
            var projectFilePath = Path.Combine(projectDirectoryPath, file.FileName);

            // FileMode.Open requires the file to exist; a project missing one serialized file
            // fails at that file.
            using (var stream = fileService.GetFileStream(projectFilePath, FileMode.Open))
                await file.LoadAsync(stream);
        }

        /// <summary>
        /// The application's current version is stored, which is why a saved project counts as
        /// matching afterwards.
        /// </summary>
        private ProjectSettings CreateProjectSettings() => new ProjectSettings { VersionString = application.Version.ToString(), WorkspaceWidth = projectPropertiesService.PageWidth, WorkspaceHeight = projectPropertiesService.PageHeight };
    }
}
