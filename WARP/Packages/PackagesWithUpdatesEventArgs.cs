using System;

namespace TelriRa.AutomationPortal.Packages
{
    using Models;

    /// <summary>
    /// Contatins the event data for the packages with updates
    /// </summary>
    public class PackagesWithUpdatesEventArgs : EventArgs
    {
        /// <summary>
        /// Number of packages that have updates available.
        /// </summary>
        public int PackagesWithUpdatesCount { get; set; }
    }
}
