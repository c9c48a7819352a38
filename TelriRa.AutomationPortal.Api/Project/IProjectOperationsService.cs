/*
 * Manages the open project: creating, opening, saving, saving under a new name and closing, most
 * of them asynchronously, with events around opening, saving and closing. The confirm, save-as and
 * close calls each return a bool result.
 */
using System;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.Api.Project
{
    public interface IProjectOperationsService
    {
        // indicates whether a Save As is required (SaveProject is not possible)
        bool RequiresSaveAs { get; }

        bool IsProjectOpen { get; }

        event EventHandler ProjectOpening;

        event EventHandler ProjectOpened;

        /// <summary>
        /// ProjectSaving is the only event with its own argument type; the other events use plain
        /// EventArgs.
        /// </summary>
        event EventHandler<ProjectOperationsEventArgs> ProjectSaving;

        event EventHandler ProjectSaved;

        event EventHandler ProjectClosed;

        void CreateNewProject(string name, string path);

        Task OpenProjectAsync(string projectFilePath);

        Task<bool> ConfirmSaveNewProjectAsync();

        Task SaveProjectAsync(string oldProjectPath = null);

        Task<bool> SaveProjectAsAsync(string name, string path);

        Task<bool> CloseProjectAsync();

        void CreateNewProject();
    }
}
