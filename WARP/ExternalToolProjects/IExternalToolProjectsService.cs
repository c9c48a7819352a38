/*
 * Declares bulk save, save-as and close of external tool projects, plus a check whether saving is
 * required.
 */
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.ExternalToolProjects
{
    public interface IExternalToolProjectsService
    {
        bool IsSaveAllRequired();

        Task CloseAll();

        Task SaveAll();

        Task SaveAllAs(string oldProjectPath, string newProjectPath);
    }
}
