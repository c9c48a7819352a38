/*
 * Holds the project explorer view model locator key; the whole class carries the Obsolete
 * attribute.
 */
using System;

namespace TelriRa.AutomationPortal.ProjectExplorer.ViewModels
{
    [Obsolete]
    public static class ViewModelLocatorConstants
    {
        public const string ProjectExplorerViewModel = "ProjectExplorerViewModel";
    }
}
