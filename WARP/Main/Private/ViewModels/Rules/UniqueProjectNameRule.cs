/*
 * Flags the new-project dialog when a folder named after the project already exists under the
 * chosen path. The check goes through the directory service. Unlike the single-property rules, it
 * reads both Path and Name from the whole view model.
 */
using System.IO;

using Cinch;

using TelriRa.CommonSystemServices.IO;

namespace TelriRa.AutomationPortal.Main.Private.ViewModels.Rules
{
    internal class UniqueProjectNameRule : GenericRule<NewProjectDialogViewModel>
    {
        public UniqueProjectNameRule(IDirectoryService directoryService) :
            base(x => IsProjectDirectoryExistent(x.Path, x.Name, directoryService))
        {
        }

        public static bool IsProjectDirectoryExistent(string projectPath, string projectName, IDirectoryService directoryService)
        {
            // Incomplete input is not reported by this rule; with Path or Name missing, no
            // directory lookup happens.
            if (string.IsNullOrEmpty(projectPath) || string.IsNullOrEmpty(projectName))
            {
                return false;
            }

            // For example, Path "C:\Projects" and Name "Line1" give "C:\Projects\Line1", and the
            // rule is broken if that folder exists.
            string projectPathWithProjectName = Path.Combine(projectPath, projectName);

            return directoryService.Exists(projectPathWithProjectName);
        }
    }
}
