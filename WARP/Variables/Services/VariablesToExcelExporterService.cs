/*
 * Exports a set of variables to an Excel workbook that the user picks, and then opens the saved
 * file. It shares the remembered file and folder, the worksheet name and the column layout with
 * the importer through ExcelVariablesHelper, so an exported file can be imported again and either
 * dialog starts at the last used location.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using TelriRa.AutomationPortal.Excel;
using TelriRa.AutomationPortal.Variables.Interfaces;
using TelriRa.AutomationPortal.Variables.ViewModels;
using TelriRa.Common.Dialogs.Interfaces;
using TelriRa.CommonSystemServices.IO;

namespace TelriRa.AutomationPortal.Variables.Services
{
    [Export(typeof(IVariablesToExcelExporterService))]
    class VariablesToExcelExporterService : IVariablesToExcelExporterService
    {
        private const string DefaultFileName = "Variables.xlsx";

        private readonly ISaveFileDialog _saveFileDialog;
        private readonly ExcelVariablesHelper _excelVariablesHelper;
        private readonly IExcelService _excelService;
        private readonly IProcessService _processService;

        [ImportingConstructor]
        public VariablesToExcelExporterService(ISaveFileDialog saveFileDialog, ExcelVariablesHelper excelVariablesHelper, IExcelService excelService, IProcessService processService)
        {
            _saveFileDialog = saveFileDialog;
            _excelVariablesHelper = excelVariablesHelper;
            _excelService = excelService;
            _processService = processService;
        }

        public void ExportToExcel(IEnumerable<VariableViewModel> variableViewModels)
        {
            _saveFileDialog.Filter = "Excel files|*.xlsx|All files|*.*";
            _saveFileDialog.InitialDirectory = _excelVariablesHelper.VariablesImportLastFolder;
            // Falls back to Variables.xlsx when no file has been used yet.
            _saveFileDialog.FileName = string.IsNullOrEmpty(_excelVariablesHelper.VariablesImportLastFileName) ? DefaultFileName : _excelVariablesHelper.VariablesImportLastFileName;

            if (_saveFileDialog.ShowDialog() == false)
                return;

            // The path is remembered as soon as the user confirms, even if the export below fails.
            _excelVariablesHelper.VariablesImportLastFile = _saveFileDialog.FileName;

            // The file is started through the process service only when Export reports success.
            if (_excelService.Export(_excelVariablesHelper.VariablesImportLastFile, ExcelVariablesHelper.VariablesWorksheetName, variableViewModels, ExcelVariablesHelper.Columns))
            {
                _processService.Start(new ProcessStartInfo(_excelVariablesHelper.VariablesImportLastFile));
            }
        }
    }
}
