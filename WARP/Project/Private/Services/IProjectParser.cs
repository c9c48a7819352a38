/*
 * Declares asynchronous opening of a project file and saving a project by directory and name.
 */
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Project.Private.Services
{
    internal interface IProjectParser
    {
        Task OpenProjectAsync(string projectFilePath);

        Task SaveProjectAsync(string projectDirectoryPath, string projectName);
    }
}
