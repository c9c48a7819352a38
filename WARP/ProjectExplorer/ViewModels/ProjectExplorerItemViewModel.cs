/*
 * Wraps one portal object for the project explorer tree. The constructor builds the whole subtree
 * eagerly, one child view model per sub-object, and hands each child the same selection service.
 * Turning IsSelected on pushes the object into that service.
 */
using System.Collections.Generic;
using System.Linq;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Selection;

namespace TelriRa.AutomationPortal.ProjectExplorer.ViewModels
{
    /// <summary>
    /// A portal object in the project explorer.
    /// </summary>
    internal class ProjectExplorerItemViewModel : NotifyPropertyChanged
    {
        private readonly IRegionalSelectionService selectionService;
        private bool isSelected;

        public ProjectExplorerItemViewModel(IPortalObject portalObject, IRegionalSelectionService selectionService)
        {
            PortalObject = portalObject;
            this.selectionService = selectionService;
            // Objects without sub-objects get an empty list, so a constructed item's Children is
            // never null.
            Children = (portalObject as IHasSubPortalObjects)?.SubPortalObjects.Select(child => new ProjectExplorerItemViewModel(child, selectionService)).ToList()
                ?? new List<ProjectExplorerItemViewModel>();
        }

        public IPortalObject PortalObject { get; }

        public string Name => PortalObject.Name;

        public IReadOnlyList<ProjectExplorerItemViewModel> Children { get; }

        /// <summary>Selecting the item makes its portal object the selection.</summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // The equality check keeps repeated sets from updating the selection or raising
                // change notifications again.
                if (isSelected == value)
                {
                    return;
                }

                isSelected = value;
                // Deselecting only clears the flag, and the selection service keeps its object.
                if (value)
                {
                    selectionService.UpdateSelection(PortalObject);
                }

                FirePropertyChanged(nameof(IsSelected));
            }
        }
    }
}
