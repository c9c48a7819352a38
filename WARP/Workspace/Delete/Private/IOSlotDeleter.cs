using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Workspace.Delete;

namespace TelriRa.AutomationPortal.Workspace.Delete.Private
{
    /// <summary>
    /// Deletes workspace objects of type IOSlot
    /// </summary>
    [Export(typeof(IDeleteWorkspaceObjects))]
    class IOSlotDeleter : IDeleteWorkspaceObjects
    {
        private readonly IConnectionsService connectionsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="IOSlotDeleter"/> class.
        /// </summary>
        /// <param name="connectionsService">The connections service.</param>
        [ImportingConstructor]
        public IOSlotDeleter(IConnectionsService connectionsService)
        {
            this.connectionsService = connectionsService;
        }

        /// <summary>
        /// The type supported by this strategy
        /// </summary>
        public System.Type SupportedType => typeof(IIOSlot);


        /// <summary>
        /// Deletes the object.
        /// </summary>
        /// <param name="objectToBeDeleted">The object to be deleted.</param>
        public void Delete(object objectToBeDeleted)
        {
            // Expects objects of SupportedType; any other type throws InvalidCastException.
            var ioSlot = (IIOSlot)objectToBeDeleted;

            // The slot leaves its parent first. Its parent and name are still read afterwards to
            // build the address prefix.
            ioSlot.Parent.RemoveSlot(ioSlot);

            // Clear the IO address of any connected variable mapped to the slot
            var name = ioSlot.Parent.Name + ":" + ioSlot.Name;
            // Only variables of objects connected to the slot's parent are searched.
            var connecteds = this.connectionsService.GetAllConnectedObjects((IPortalObject)ioSlot.Parent).OfType<Api.Data.IHasVariables>();
            foreach (var connection in connecteds)
            {
                // Matches "Rack:S1" and "Rack:S1.2" but not "Rack:S10", because the character
                // after the prefix must not be a letter or digit. ToArray collects the matches
                // before any address is cleared.
                foreach (var variable in connection.Variables.SelectMany(v => v.GetAllStandardVariables()).Where(b => !string.IsNullOrEmpty(b.IOAddress) && b.IOAddress.StartsWith(name) && (b.IOAddress.Length == name.Length || !char.IsLetterOrDigit(b.IOAddress[name.Length]))).ToArray())
                {
                    variable.IOAddress = null;
                }
            }
        }

        /// <summary>
        /// Provides the delete confirmation information.
        /// </summary>
        /// <param name="objectToBeDeleted">The object.</param>
        /// <returns></returns>
        public IDeleteConfirmationInformation ProvideDeleteConfirmation(object objectToBeDeleted)
        {
            return new ModelBaseDeleteConfirmation((IPortalObject)objectToBeDeleted);
        }
    }
}
