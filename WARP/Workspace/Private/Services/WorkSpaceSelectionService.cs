/*
 * Keeps the set of portal objects selected in the workspace region and whether that region is
 * active, raising events when either changes. Calls arrive through explicit
 * IRegionalSelectionService members that forward to private add, remove and clear helpers. Each
 * helper takes a flag that suppresses its own notification, which lets UpdateSelection clear and
 * refill the set while raising SelectionChanged only once. Adding objects keeps root and non-root
 * objects apart by first dropping the opposite kind from the current selection. Event handlers are
 * stored as weak wrappers made by Cinch's MakeWeak.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Selection;
using Cinch;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
    [Export(typeof(IRegionalSelectionService))]
    [Export(typeof(IWorkSpaceSelectionService))]
    internal class WorkSpaceSelectionService : IWorkSpaceSelectionService, IRegionalSelectionService
    {
        /// <summary>
        /// A HashSet, so adding an object that is already selected leaves a single entry.
        /// </summary>
        private readonly ISet<IPortalObject> selections;
        private bool isActive;
        /// <summary>
        /// Holds weak wrappers rather than the subscribers' own delegates; see the event add
        /// accessors.
        /// </summary>
        private System.EventHandler selectionChanged;
        private System.EventHandler isActiveChanged;

        [ImportingConstructor]
        public WorkSpaceSelectionService()
        {
            this.selections = new HashSet<IPortalObject>();
        }

        private void OnSelectionChanged()
        {
            // Fire is the Cinch helper used to raise the event with this service as the sender.
            this.selectionChanged.Fire(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Given to MakeWeak as the callback that takes a wrapper out of selectionChanged once its
        /// subscriber is no longer alive.
        /// </summary>
        private void UnregisterSelectionChanged(System.EventHandler handler)
        {
            this.selectionChanged -= handler;
        }

        private void UnregisterIsActiveChanged(System.EventHandler handler)
        {
            this.isActiveChanged -= handler;
        }

        #region IRegionalSelectionService

        /// <summary>
        /// Occurs when the active item or primary selection within the workspace region
        /// has changed.
        /// </summary>
        event System.EventHandler IRegionalSelectionService.SelectionChanged
        {
            // MakeWeak wraps the subscriber so this service holds no strong reference to the
            // subscriber's target object.
            add { this.selectionChanged += value.MakeWeak(this.UnregisterSelectionChanged); }
            remove { }
        }

        /// <summary>
        /// Occurs when the workspace region becomes active or inactive.
        /// </summary>
        event System.EventHandler IRegionalSelectionService.IsActiveChanged
        {
            add { this.isActiveChanged += value.MakeWeak(this.UnregisterIsActiveChanged); }
            remove { }
        }

        IPortalObject IRegionalSelectionService.PrimarySelection
        {
            // Returns null when nothing is selected; a HashSet has no defined enumeration order,
            // so with several selections this is simply one of them.
            get { return this.selections.FirstOrDefault(); }
        }

        IEnumerable<IPortalObject> IRegionalSelectionService.Selections
        {
            get { return this.selections; }
        }

        void IRegionalSelectionService.AddToSelection(IPortalObject selection)
        {
            this.AddToSelection(selection, false);
        }

        void IRegionalSelectionService.AddToSelection(IEnumerable<IPortalObject> selections)
        {
            // Uses the private overload's default, so this path raises SelectionChanged.
            this.AddToSelection(selections);
        }

        void IRegionalSelectionService.UpdateSelection(IPortalObject selection)
        {
            // Clearing and adding both run silently so listeners see one SelectionChanged for the
            // whole replacement instead of two.
            this.ClearSelection(true);
            this.AddToSelection(selection, true);
            this.OnSelectionChanged();
        }

        void IRegionalSelectionService.UpdateSelection(IEnumerable<IPortalObject> selections)
        {
            this.ClearSelection(true);
            this.AddToSelection(selections, true);
            this.OnSelectionChanged();
        }

        void IRegionalSelectionService.RemoveFromSelection(IPortalObject selection)
        {
            this.RemoveFromSelection(selection);
        }

        void IRegionalSelectionService.RemoveFromSelection(IEnumerable<IPortalObject> selections)
        {
            this.RemoveFromSelection(selections);
        }

        void IRegionalSelectionService.ClearSelection()
        {
            this.ClearSelection();
        }

        bool IRegionalSelectionService.IsActive
        {
            get { return this.isActive; }
            set
            {
                // Setting the current value again returns here and raises no IsActiveChanged
                // event.
                if (this.isActive == value)
                {
                    return;
                }

                this.isActive = value;

                this.isActiveChanged.Fire(this, System.EventArgs.Empty);
            }
        }

        #endregion IRegionalSelectionService

        private void AddToSelection(IPortalObject portalObject, bool suppressNotification = false)
        {
            // Wrapping the object in an array lets the array check in the next overload skip
            // another copy.
            this.AddToSelection(new IPortalObject[] { portalObject }, suppressNotification);
        }

        private void AddToSelection(IEnumerable<IPortalObject> portalObjects, bool suppressNotification = false)
        {
            // Materialises the input once, so a lazy sequence is enumerated a single time for both
            // the root check and the adds.
            var array = portalObjects as IPortalObject[] ?? portalObjects.ToArray();

            // Example: selection {B}, adding root R removes B and gives {R}; selection {R}, adding
            // non-root C removes R and gives {C}. Both branches snapshot with ToArray before
            // removing, because changing the HashSet while enumerating it would throw.
            if (array.Any(p => p.IsWorkspaceRootObject))
            {
                this.RemoveNonRootSelections();
            }
            else
            {
                // Added non-root objects join the other non-root ones; root objects and non-root objects are not selected together.
                this.selections.ExceptWith(this.selections.Where(p => p.IsWorkspaceRootObject).ToArray());
            }

            foreach (IPortalObject p in array)
            {
                this.selections.Add(p);
            }

            if (suppressNotification)
            {
                return;
            }

            OnSelectionChanged();
        }

        private void RemoveFromSelection(IPortalObject portalObject, bool suppressNotification = false)
        {
            this.RemoveFromSelection(new[] { portalObject }, suppressNotification);
        }

        /// <summary>
        /// Objects not in the set are ignored, yet SelectionChanged is still raised unless
        /// suppressed, even when nothing was removed.
        /// </summary>
        private void RemoveFromSelection(IEnumerable<IPortalObject> portalObjects, bool suppressNotification = false)
        {
            foreach (var p in portalObjects)
            {
                this.selections.Remove(p);
            }

            if (suppressNotification)
            {
                return;
            }

            OnSelectionChanged();
        }

        private void RemoveNonRootSelections()
        {
            // The snapshot is needed because removing from the set during the Where enumeration
            // would throw InvalidOperationException; root selections stay.
            var selectionsToRemove = this.selections.Where(p => !p.IsWorkspaceRootObject).ToArray();

            for (var i = 0; i < selectionsToRemove.Length; i++)
            {
                var currentSelection = selectionsToRemove[i];

                this.selections.Remove(currentSelection);
            }
        }

        private void ClearSelection(bool suppressNotification = false)
        {
            // Unless suppressed, SelectionChanged is raised even when the set was already empty.
            this.selections.Clear();

            if (suppressNotification) {
                return;
            }

            OnSelectionChanged();
        }
    }
}
