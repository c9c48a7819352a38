/*
 * Pairs a solution file that holds custom UI with a flag for showing it on creation.
 */
namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    public class CustomUiInfo
    {
        #region Properties

        #region Public

        public SolutionFile UiFile { get; set; }

        public bool ShowOnCreate { get; set; }

        #endregion

        #endregion
    }
}
