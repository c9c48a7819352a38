/*
 * Drives the workspace canvas: it adds and removes model items, creates devices at a drop point
 * and connections between named ports, highlights and clears valid drop targets for a dragged
 * object, finds the designer item for a portal object and changes the stacking order of selected
 * items.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;

namespace TelriRa.AutomationPortal.Workspace
{
    public interface IWorkspaceService : INotifyPropertyChanged
    {
        bool InPanMode { get; set; }

        void AddNewItems(IEnumerable<ModelBase> newItems);

        void RemoveOldItems(IEnumerable<ModelBase> oldItems);

        /// <summary>
        /// Device creation reports a bool result, while connection creation returns none.
        /// </summary>
        Task<bool> CreateDeviceAsync(IPortalObject portalObject, Point dropPoint);

        Task CreateConnectionAsync(IPortalObject sourceObject, string sourcePortName, IPortalObject destinationObject, string destinationPortName);

        void HighlightValidDropTargets(IPortalObject draggedPortalObject);

        void RemoveHighlightedDropTargets();

        IWorkSpaceDesignerItemViewModel GetContainerForItem(IPortalObject portalObject);

        void BringSelectedItemsToFront();

        void SendSelectedItemsToBack();

        void SendSelectedItemsBackward();

        void BringSelectedItemsForward();
    }
}
