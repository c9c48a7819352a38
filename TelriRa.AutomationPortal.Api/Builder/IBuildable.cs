using System;
using System.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Builder
{
    /// <summary>
    /// Change notification is required, so views can follow build state without polling.
    /// </summary>
    public interface IBuildable : INotifyPropertyChanged
    {
        Guid Id { get; }

        /// <summary>
        /// Id is read-only here, while the build flags are settable by whoever drives the build.
        /// </summary>
        bool IsBuildRequired { get; set; }

        bool IsBuilding { get; set; }

        /// <summary>
        /// Indicates whether or not the PLC is stopped.
        /// Actions that may harm the PLC, such as building projects and
        /// syncing/transfering files to the PLC, should not be allowed
        /// when the PLC is running, i.e. when IsLocked is false.
        /// </summary>
        bool IsLocked { get; set; }

        void DeleteBuildFiles(string projectPath);

        string GetGenerateWarningText();
    }
}
