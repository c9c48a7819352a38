/*
 * Declares one call that shows an import results object.
 */
namespace TelriRa.AutomationPortal.Variables.Interfaces
{
    internal interface IDisplayImportResultsService
    {
        void ShowImportResults(ImportResults importResults);
    }
}
