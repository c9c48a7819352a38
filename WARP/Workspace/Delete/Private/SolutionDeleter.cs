using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.AutomationSolution.ViewModels;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Workspace.Delete;

namespace TelriRa.AutomationPortal.Workspace.Delete.Private
{

    /// <summary>
    /// Deletes workspace objects of type <see cref="TelriRa.AutomationPortal.Api.AutomationSolution.ViewModels.DeviceSolutionViewModel"/>
    /// </summary>
    [Export(typeof(IDeleteWorkspaceObjects))]
    class SolutionDeleter : IDeleteWorkspaceObjects
    {
        private readonly ISolutionsService solutionsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionDeleter"/> class.
        /// </summary>
        /// <param name="solutionsService">The solutions service.</param>
        [ImportingConstructor]
        public SolutionDeleter(ISolutionsService solutionsService)
        {
            this.solutionsService = solutionsService;
        }

        /// <summary>
        /// The type supported by this strategy
        /// </summary>
        public System.Type SupportedType => typeof(DeviceSolutionViewModel);

        /// <summary>
        /// Deletes the object.
        /// </summary>
        /// <param name="objectToBeDeleted">The object to be deleted.</param>
        public void Delete(object objectToBeDeleted)
        {
            // Removes the underlying solution object from the service, not the view model itself.
            this.solutionsService.Remove(((DeviceSolutionViewModel)objectToBeDeleted).SolutionPortalObject);
        }

        /// <summary>
        /// Provides the delete confirmation information.
        /// </summary>
        /// <param name="objectToBeDeleted">The object.</param>
        /// <returns></returns>
        public IDeleteConfirmationInformation ProvideDeleteConfirmation(object objectToBeDeleted)
        {
            // Like Delete, this expects a DeviceSolutionViewModel and throws InvalidCastException
            // for anything else. The name comes from the view model and the image from its portal
            // object.
            var dsvm = (DeviceSolutionViewModel)objectToBeDeleted;
            return new DeleteConfirmation()
            {
                Name = dsvm.Name,
                ImageUri = dsvm.PortalObject.ImageUri
            };
        }
    }
}
