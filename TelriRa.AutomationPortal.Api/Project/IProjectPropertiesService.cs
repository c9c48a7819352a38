using System;
using System.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Project
{
    /// <summary>
    /// Properties of the open project; raises PropertyChanged when they change.
    /// </summary>
    public interface IProjectPropertiesService : INotifyPropertyChanged
    {
        bool IsProjectOpen { get; }

        string ProjectPath { get; }

        string ProjectName { get; }

        bool HasProjectName { get; }

        string ObjectNamePrefix { get; }

        /// <summary>
        /// Settable, unlike the path and name, and a change raises PropertyChanged like the other
        /// properties.
        /// </summary>
        double PageWidth { get; set; }

        double PageHeight { get; set; }

        bool HasMatchingProjectVersion { get; set; }

        Version LoadedVersion { get; set; }

        string GetRelativeNewSubprojectPath(string newSubprojectFileName);

        string GetRelativePath(string absolutePath);

        string GetAbsolutePath(string filePath);

        /// <summary>
        /// warpProjectPath is optional and defaults to null.
        /// </summary>
        bool ExternalProjectIsPartOfWarpProject(string externalProjectDirectoryPath, string warpProjectPath = null);
    }
}
