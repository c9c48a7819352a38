/*
 * Builds an error-type issue tied to a power index, preselecting the first offered option when any
 * exist.
 */
using System;
using System.Collections.Generic;

using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Issues;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api.Logic
{
    public class PowerIssueContext : IssueContext
    {
        /// <summary>
        /// The issue type is always passed to the base as Error, whatever the caller supplies.
        /// </summary>
        public PowerIssueContext(IPortalObject portalObject, string header, string message, List<string> options, Action<IssueContext> resolveAction, object state, int powerIndex) : 
            base(portalObject, header, message, options, resolveAction, IssueType.Error, null)
        {
            this.PowerIndex = powerIndex;

            // With options such as ["Retry", "Skip"], "Retry" becomes the selection; with null or
            // empty options, SelectedOption is not assigned here.
            if (Options != null && this.Options.Count > 0)
                this.SelectedOption = this.Options[0];
        }

        public int PowerIndex { get; private set; }

    }
}
