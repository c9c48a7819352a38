using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    /// <summary>
    /// Shows the settings UI (SettingsUI) of solution parts.
    /// </summary>
    public interface ICustomUIService
    {
        /// <summary>
        /// Backs the CanExecute of the settings command in DeviceSolutionViewModel.
        /// </summary>
        bool CanShow(IEnumerable<ISolutionPart> solutionParts);

        /// <returns>False when the user cancelled.</returns>
        bool Show(string title, IEnumerable<ISolutionPart> solutionParts, bool isCreate);
    }
}
