using System;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Import
{
    /// <summary>
    /// Copies an existing external project (CODESYS, iX, ...) into the project of a portal object whose device is of <see cref="SupportedType"/>.
    /// </summary>
    public interface IExternalProjectImporter
    {
        Type SupportedType { get; }

        string OpenFileDialogFilter { get; }

        Task ImportAsync(IPortalObject portalObject, string projectPath);

        /// <summary>
        /// Tells whether ImportAsync can take this path; OpenFileDialogFilter limits what the user
        /// picks.
        /// </summary>
        bool CanImport(string projectPath);

        bool AllProjectsGenerated(IPortalObject portalObject);
    }
}
