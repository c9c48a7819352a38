using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using TelriRa.AutomationPortal.Workspace.Views;
using TelriRa.Common.Project;
using TelriRa.AutomationPortal.Devices.Private;
using TelriRa.AutomationPortal.Workspace.Private.Repositories;
using TelriRa.AutomationPortal.Project;

namespace TelriRa.AutomationPortal.Workspace
{
    /// <summary>
    /// Workspace Module for the portal program.
    /// </summary>
    [ModuleExport(typeof(WorkspaceModule))]
    internal class WorkspaceModule : IModule, IProjectAware
    {
        /// <summary>
        /// The constructor takes these from MEF, and Initialize starts them. The added-item
        /// interceptor is the exception: it is only hooked while a project is open.
        /// </summary>
        private readonly ModelBaseRepositorySynchronizer modelBaseRepositorySynchronizer;
        private readonly RemovedItemInterceptor removedItemInterceptor;
        private readonly AddedItemInterceptor addedItemInterceptor;
        private readonly PortalObjectNameValidator portalObjectNameValidator;
        private readonly DeviceCommunicationPortConditionsService conditionsService;
        private readonly IProjectAwareService projectAwareService;
        private readonly BuildObjectInterceptor buildObjectInterceptor;


        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceModule"/> class.
        /// </summary>
        /// <param name="modelBaseRepositorySynchronizer">The model base repository synchronizer.</param>
        /// <param name="removedItemInterceptor">The removed item interceptor.</param>
        /// <param name="addedItemInterceptor">The added item interceptor.</param>
        /// <param name="portalObjectNameValidator">The <see cref="PortalObjectNameValidator" /> instance</param>
        /// <param name="conditionService">The conditions service that evaluates conditions.</param>
        /// <param name="projectAwareService">The project aware service.</param>
        /// <param name="buildObjectInterceptor">The build object interceptor.</param>
        [ImportingConstructor]
        public WorkspaceModule(ModelBaseRepositorySynchronizer modelBaseRepositorySynchronizer, 
                                RemovedItemInterceptor removedItemInterceptor, 
                                AddedItemInterceptor addedItemInterceptor, 
                                PortalObjectNameValidator portalObjectNameValidator, 
                                DeviceCommunicationPortConditionsService conditionService,
                                IProjectAwareService projectAwareService, 
                                BuildObjectInterceptor buildObjectInterceptor)
        {
            this.modelBaseRepositorySynchronizer = modelBaseRepositorySynchronizer;
            this.removedItemInterceptor = removedItemInterceptor;
            this.addedItemInterceptor = addedItemInterceptor;
            this.portalObjectNameValidator = portalObjectNameValidator;
            this.conditionsService = conditionService;
            this.projectAwareService = projectAwareService;
            this.buildObjectInterceptor = buildObjectInterceptor;
            // Registration happens in the constructor, so this instance is passed to the service
            // before Initialize has started any of the services.
            this.projectAwareService.Register(this);
        }


        /// <summary>
        /// Notification that this object is initialized.
        /// This is called, by exporting it to MEF.
        /// </summary>
        public void Initialize()
        {
            // These start once, when the module is initialized, and are not tied to any project;
            // nothing in this class stops them again.
            this.modelBaseRepositorySynchronizer.Start();
            this.removedItemInterceptor.Init();
            this.portalObjectNameValidator.InitializeFunctionality();
            this.conditionsService.Start();
            this.buildObjectInterceptor.InitializeFunctionality();
        }

        /// <summary> Opens a project. </summary>
        public void ProjectOpened()
        {
            // This hook is the only per-project step: ProjectOpened hooks the added-item
            // interceptor and ProjectClosing unhooks it.
            this.addedItemInterceptor.Hook();
        }

        /// <summary> Performs actions while the project is closing before the project is closed. </summary>
        public void ProjectClosing()
        {
            // This undoes the Hook made in ProjectOpened. It runs while the project is closing,
            // not in ProjectClosed, which does nothing.
            this.addedItemInterceptor.Unhook();
        }

        /// <summary> Performs actions after the project closed. </summary>
        public void ProjectClosed()
        {
        }
    }
}
