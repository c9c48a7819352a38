using TelriRa.AutomationPortal.Api.Project;

namespace TelriRa.AutomationPortal.Api.IO
{
    /// <summary>
    /// A portal object that refers to files of its own: they are copied into the project when it is saved,
    /// and their relative paths are made absolute again when it is loaded.
    /// </summary>
    public interface IProjectFileOwner
    {
        /// <summary>
        /// Called on load, to turn the stored relative file paths back into absolute ones.
        /// </summary>
        void SetAbsolutProjectFilePaths(IProjectPropertiesService projectPropertiesService);

        /// <summary>
        /// Called on save; the owned files are copied into the project through projectFileService.
        /// </summary>
        void SaveProjectFiles(IProjectFileService projectFileService, IProjectPropertiesService projectPropertiesService);
    }
}
