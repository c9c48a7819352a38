/*
 * Imports variables from Excel into a project variable context, exposing whether an import is
 * currently running.
 */
using TelriRa.AutomationPortal.Variables.ViewModels.Contexts;

namespace TelriRa.AutomationPortal.Variables.Interfaces
{
    internal interface IExcelToVariablesImporterService
    {
        bool IsImportingFromExcel { get; }

        void ImportFromExcel(ProjectVariableContext projectContext);
    }
}
