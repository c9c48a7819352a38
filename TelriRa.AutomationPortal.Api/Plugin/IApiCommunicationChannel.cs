using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Api.Plugin
{
    /// <summary>
    /// A plug-in's channel to its external tool (CODESYS, iX, ...), through which the portal saves and closes the projects open in it.
    /// </summary>
    public interface IApiCommunicationChannel
    {
        /// <summary>
        /// Synchronous, unlike the save and close members, which return tasks to await.
        /// </summary>
        bool IsSaveRequiredInOpenProjects();

        Task SaveOpenProjectAsync();

        Task SaveOpenProjectAsAsync(string oldProjectPath, string newProjectPath);

        Task CloseOpenProjectAsync();
    }
}
