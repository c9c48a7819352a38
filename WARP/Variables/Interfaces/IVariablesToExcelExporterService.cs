/*
 * Declares export of a sequence of variable view models to Excel, returning nothing.
 */
using System.Collections.Generic;
using TelriRa.AutomationPortal.Variables.ViewModels;

namespace TelriRa.AutomationPortal.Variables.Interfaces
{
    internal interface IVariablesToExcelExporterService
    {
        void ExportToExcel(IEnumerable<VariableViewModel> variableViewModels);
    }
}
