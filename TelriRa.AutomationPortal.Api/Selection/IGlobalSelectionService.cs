using System;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Selection
{
    /// <summary>
    /// The selection of the whole application, whichever region it was made in.
    /// </summary>
    public interface IGlobalSelectionService
    {
        /// <summary>
        /// The event carries no data, so handlers read PrimarySelection for the new state.
        /// </summary>
        event EventHandler SelectionChanged;

        IPortalObject PrimarySelection { get; }
    }
}
