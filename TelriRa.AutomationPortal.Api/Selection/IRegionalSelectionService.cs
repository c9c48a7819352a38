/*
 * Declares a contract for tracking selected portal objects: one primary selection, the full
 * selection sequence and an active flag, each paired with a change event.
 */
using System;
using System.Collections.Generic;

using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Selection
{
    public interface IRegionalSelectionService
    {
        event EventHandler SelectionChanged;

        event EventHandler IsActiveChanged;

        IPortalObject PrimarySelection { get; }

        IEnumerable<IPortalObject> Selections { get; }

        bool IsActive { get; set; }

        void AddToSelection(IPortalObject selection);

        void AddToSelection(IEnumerable<IPortalObject> selections);

        /// <summary>
        /// Each mutator comes as a single-object overload and a sequence overload.
        /// </summary>
        void UpdateSelection(IPortalObject selection);

        void UpdateSelection(IEnumerable<IPortalObject> selections);

        void RemoveFromSelection(IPortalObject selection);

        void RemoveFromSelection(IEnumerable<IPortalObject> selections);

        void ClearSelection();
    }
}
