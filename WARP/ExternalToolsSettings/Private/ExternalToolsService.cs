/*
 * Exposes two actions: it opens the external tools settings dialog, and it closes open external
 * tools when a project closes. At construction it registers itself with the project-aware service,
 * which delivers project open, closing and closed notifications to it. On closing, it checks the
 * device of each portal object in the repository for open external tools. If any are found, it
 * asks the user with a yes/no message box and closes them only on yes. The settings dialog is
 * shown by asking the provider for the view-model and handing it to the UI visualizer.
 */
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.ExternalToolsSettings.ViewModels;
using TelriRa.AutomationPortal.Project;
using TelriRa.Common.Mvvm;
using TelriRa.Common.Project;
using Cinch;

namespace TelriRa.AutomationPortal.ExternalToolsSettings.Private
{
    /// <summary>
    /// Implements <see cref="IExternalToolsService"/> to show the external tools settings and close open external tools.
    /// </summary>
    [Export(typeof(IExternalToolsService))]
    internal class ExternalToolsService : IExternalToolsService,
                                          IProjectAware
    {
        private readonly IUIVisualizerService uiVisualizerService;
        private readonly IViewModelProvider viewModelProvider;
        private readonly IMessageBoxService messageBoxService;
        private readonly IRepository<IPortalObject> portalObjects;

        [ImportingConstructor]
        public ExternalToolsService(IUIVisualizerService uiVisualizerService,
                                    IViewModelProvider viewModelProvider,
                                    IProjectAwareService projectAwareService,
                                    IMessageBoxService messageBoxService,
                                    IRepository<IPortalObject> portalObjects)
        {
            this.uiVisualizerService = uiVisualizerService;
            this.portalObjects = portalObjects;
            this.viewModelProvider = viewModelProvider;
            this.messageBoxService = messageBoxService;
            // Registration happens last, after every field has been assigned, so a notification
            // that arrives right away finds the services ready.
            projectAwareService
                .Register(this);
        }


        public void ShowExternalToolsSettings()
        {
            // The view-model is requested from the provider each time the dialog is shown. The
            // string is the key under which the visualizer looks up the view.
            this.uiVisualizerService.ShowDialog("ExternalToolsSettingsView",
                                                this.viewModelProvider.Provide<ExternalToolsSettingsViewModel>());
        }


        public void ProjectOpened()
        {
            // Do nothing.
        }

        public void ProjectClosing()
        {
            // If any external tools are open, ask the users if they want to close them. If they say no,
            // we will allow the solution to close even though external tools are open, because there is no
            // way to undo closing a solution.
            if (!this.AnyExternalToolsAreOpen())
                return;

            // On a no answer the tools stay open and the project still closes, because this
            // handler returns nothing that could stop it.
            if (this.messageBoxService.ShowYesNo("You have opened one or more external tools. Would you like to close them?",
                                                 CustomDialogIcons.Question) == CustomDialogResults.Yes)
                this.CloseAllExternalTools();
        }

        public void ProjectClosed()
        {
            // Do nothing.
        }
        
        private bool AnyExternalToolsAreOpen()
        {
            // Objects without a device are filtered out first, so Device.ExternalTools is never
            // read through a null. With an empty repository or no open tool this returns false and
            // no prompt appears.
            return this.portalObjects
                       .GetAll()
                       .Where(p => p.Device != null)
                       .Any(p => p.Device.ExternalTools.Any(t => t.IsOpen));
        }

        private void CloseAllExternalTools()
        {
            // The repository is queried again instead of reusing the earlier scan. Unlike that
            // check, there is no IsOpen filter here, so Close is called on every tool of every
            // device.
            foreach (IExternalTool externalTool in this.portalObjects
                                                       .GetAll()
                                                       .Where(p => p.Device != null)
                                                       .SelectMany(p => p.Device.ExternalTools))
                externalTool.Close();
        }
    }
}
