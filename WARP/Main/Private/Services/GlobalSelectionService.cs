/*
 * Tracks which regional selection service supplies the application-wide selection. The constructor
 * subscribes to every imported regional service and starts with an active one. After that, a
 * selection in any region, or a region becoming active, makes that region current and raises
 * SelectionChanged, and PrimarySelection reads through to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Selection;

namespace TelriRa.AutomationPortal.Main.Private.Services
{
    /// <summary>
    /// The selection of the whole application: that of the regional selection service (workspace, plug-ins) that was
    /// activated or selected in last.
    /// </summary>
    [Export(typeof(IGlobalSelectionService))]
    internal class GlobalSelectionService : IGlobalSelectionService
    {
        private IRegionalSelectionService current;

        [ImportingConstructor]
        public GlobalSelectionService([ImportMany] IEnumerable<IRegionalSelectionService> regionalSelectionServices)
        {
            foreach (IRegionalSelectionService regionalSelectionService in regionalSelectionServices)
            {
                regionalSelectionService.SelectionChanged += OnRegionalSelectionChanged;
                regionalSelectionService.IsActiveChanged += OnRegionalIsActiveChanged;
                // If several are active at construction, the last one in enumeration order wins.
                if (regionalSelectionService.IsActive)
                {
                    current = regionalSelectionService;
                }
            }
        }

        public event EventHandler SelectionChanged;

        /// <summary>
        /// Null until some region has become current.
        /// </summary>
        public IPortalObject PrimarySelection => current?.PrimarySelection;

        private void OnRegionalSelectionChanged(object sender, EventArgs e)
        {
            current = (IRegionalSelectionService)sender;
            SelectionChanged.Fire(this, EventArgs.Empty);
        }

        private void OnRegionalIsActiveChanged(object sender, EventArgs e)
        {
            var regionalSelectionService = (IRegionalSelectionService)sender;
            // A region turning inactive, or the current region activating again, fires nothing, so
            // the selection stays with the current region.
            if (regionalSelectionService.IsActive && regionalSelectionService != current)
            {
                current = regionalSelectionService;
                SelectionChanged.Fire(this, EventArgs.Empty);
            }
        }
    }
}
