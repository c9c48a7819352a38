using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;
using TelriRa.AutomationPortal.Workspace.Delete;

namespace TelriRa.AutomationPortal.Workspace.Delete.Private
{
    /// <summary>
    /// Deletes workspace objects of type IWorkSpaceDesignerViewModel
    /// </summary>
    [Export(typeof(IDeleteWorkspaceObjects))]
    class WorkspaceDeviceDeleter : IDeleteWorkspaceObjects
    {
        private readonly IModelBaseRepository modelBaseRepository;
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceDeviceDeleter"/> class.
        /// </summary>
        /// <param name="modelBaseRepository">The model base repository.</param> 
        [ImportingConstructor]
        public WorkspaceDeviceDeleter(IModelBaseRepository modelBaseRepository)
        {
            this.modelBaseRepository = modelBaseRepository;
        }

        /// <summary>
        /// The type supported by this strategy
        /// </summary>
        public System.Type SupportedType => typeof(IWorkSpaceDesignerItemViewModel);

        /// <summary>
        /// Deletes the object.
        /// </summary>
        /// <param name="objectToBeDeleted">The object to be deleted.</param>
        public void Delete(object objectToBeDeleted)
        {
            // The cast throws for anything that is not an IWorkSpaceDesignerItemViewModel, so this
            // strategy must only be chosen through SupportedType.
            var filesHandler = ((IWorkSpaceDesignerItemViewModel)objectToBeDeleted).PortalObject as IHaveFilePaths;

            if (filesHandler != null)
            {
                // The flag is set before Remove so it is already in place when the removal runs.
                // Portal objects without file paths are removed without it.
                filesHandler.DeleteSubfolders = true;
            }
          
            this.modelBaseRepository.Remove(((IWorkSpaceDesignerItemViewModel)objectToBeDeleted).Model);           
        }

        /// <summary>
        /// Provides the delete confirmation information.
        /// </summary>
        /// <param name="objectToBeDeleted">The object.</param>
        /// <returns></returns>
        public IDeleteConfirmationInformation ProvideDeleteConfirmation(object objectToBeDeleted)
        {
            // This uses the same cast rule as Delete. The dialog shows the portal object's name
            // and image.
            return new ModelBaseDeleteConfirmation(((IWorkSpaceDesignerItemViewModel)objectToBeDeleted).PortalObject);
        }
    }
}
