/*
 * Keeps the list of recent projects, adding and removing them by file path.
 */
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Workspace
{
    public interface IRecentProjectService
    {
        IEnumerable<IProjectMetadata> Recent { get; }

        void AddRecentProject(string filePath);

        void RemoveRecentProject(string filePath);
    }
}
