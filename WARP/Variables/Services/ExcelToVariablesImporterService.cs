/*
 * Imports variables from an Excel workbook into a project's variable contexts and reports what
 * happened. ImportFromExcel drives the flow: ExtractVariablesFromExcel asks the user for a file
 * and reads rows from the shared worksheet and columns, then CreateNewVariables places each row
 * into the context named by its ContextFullName. Name clashes go through a conflict dialog whose
 * view model is reused for the whole run, so "apply to all" carries over to later clashes. Every
 * outcome is tallied in one ImportResults object, which is shown at the end unless the user
 * cancelled the file dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using TelriRa.AutomationPortal.Api.Variables;
using TelriRa.AutomationPortal.Excel;
using TelriRa.AutomationPortal.Texts;
using TelriRa.AutomationPortal.Variables.Interfaces;
using TelriRa.AutomationPortal.Variables.ViewModels;
using TelriRa.AutomationPortal.Variables.ViewModels.Contexts;
using TelriRa.Common.Dialogs.Interfaces;
using Cinch;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Variables.Services
{
    [Export(typeof(IExcelToVariablesImporterService))]
    class ExcelToVariablesImporterService : IExcelToVariablesImporterService
    {
        private readonly IVariableService _variableService;
        private readonly IExcelService _excelService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IDisplayImportResultsService _displayImportResultsService;
        private readonly IUIVisualizerService _uiVisualizerService;
        private readonly ExcelVariablesHelper _excelVariablesHelper;
        private readonly IOpenFileDialog _openFileDialog;

        /// <summary>
        /// Backing field for IsImportingFromExcel; it is true only while ImportFromExcel is
        /// running.
        /// </summary>
        bool _isImportingFromExcel;

        [ImportingConstructor]
        public ExcelToVariablesImporterService(IVariableService variableService, IExcelService excelService,
            IMessageBoxService messageBoxService, IDisplayImportResultsService displayImportResultsService, IUIVisualizerService uiVisualizerService, ExcelVariablesHelper excelVariablesHelper, IOpenFileDialog openFileDialog)
        {
            _variableService = variableService;
            _excelService = excelService;
            _messageBoxService = messageBoxService;
            _displayImportResultsService = displayImportResultsService;
            _uiVisualizerService = uiVisualizerService;
            _excelVariablesHelper = excelVariablesHelper;
            _openFileDialog = openFileDialog;
        }

        public bool IsImportingFromExcel
        {
            get { return _isImportingFromExcel; }
            private set
            {
                _isImportingFromExcel = value;
            }
        }

        /// <summary>
        /// The finally block shows the results and clears the busy flag on every exit path,
        /// including the early return and exceptions thrown while creating variables.
        /// </summary>
        public void ImportFromExcel(ProjectVariableContext projectContext)
        {
            IsImportingFromExcel = true;

            // Stays false unless the file dialog was cancelled; it decides whether the results
            // dialog is shown in finally.
            bool hasOpenedImportResultsDialog = false;
            ImportResults importResults = new ImportResults();
            try
            {
                IEnumerable<StandardVariable> importedVariables = ExtractVariablesFromExcel(importResults);
                if (importedVariables == null)
                {
                    // A null result means no file was chosen, so there is nothing to report and
                    // the results dialog is suppressed.
                    hasOpenedImportResultsDialog = true;  // Closed manually
                    return;
                }

                CreateNewVariables(projectContext, importedVariables, importResults);
            }
            catch (Exception ex)
            {
                // Failures not handled inside ExtractVariablesFromExcel end up here, so the user
                // still sees them in the results dialog.
                importResults.Errors.Add(string.Format(PortalTexts.VariablesImportFromExcel_FailedUnknownReason, ex.Message));
            }
            finally
            {
                if (hasOpenedImportResultsDialog == false)
                    _displayImportResultsService.ShowImportResults(importResults);

                IsImportingFromExcel = false;
            }
        }

        /// <summary>
        /// Returns null only when the user cancels the file dialog. It returns an empty sequence
        /// when the file has no rows or reading fails, with the reason added to
        /// importResults.Errors.
        /// </summary>
        private IEnumerable<StandardVariable> ExtractVariablesFromExcel(ImportResults importResults)
        {
            try
            {
                string filename = GetFilenameFromUser();
                if (string.IsNullOrEmpty(filename))
                    return null;

                var columns = ExcelVariablesHelper.Columns;
                // The factory gives the Excel service a fresh StandardVariable to fill for each
                // row; ToList reads the whole sheet here, so read errors are caught below.
                List<StandardVariable> variablesImportedFromFile = _excelService.Import<StandardVariable>(filename, ExcelVariablesHelper.VariablesWorksheetName, columns, () => new StandardVariable()).ToList();

                if (variablesImportedFromFile.Any())
                    return variablesImportedFromFile;

                importResults.Errors.Add(PortalTexts.VariablesImportFromExcel_FailedNoVariablesInFile);
            }
            catch (InvalidDataException ex)
            {
                importResults.Errors.Add(ex.Message);
            }
            catch (IOException ex)
            {
                importResults.Errors.Add(string.Format(PortalTexts.VariablesImportFromExcel_FailedFileMayBeLocked, ex.Message));
            }

            // Reached after an empty file or a caught read error; the empty sequence lets the
            // caller run on and show the recorded error.
            return Enumerable.Empty<StandardVariable>();
        }

        private string GetFilenameFromUser()
        {
            _openFileDialog.Filter = "Excel files|*.xlsx";
            // The dialog is preloaded with the last used file and folder, which the exporter also
            // updates.
            _openFileDialog.FileName = _excelVariablesHelper.VariablesImportLastFileName;
            _openFileDialog.InitialDirectory = _excelVariablesHelper.VariablesImportLastFolder;
            // Only an explicit false counts as cancel here.
            if (_openFileDialog.ShowDialog() == false)
                return string.Empty;

            // The chosen path is remembered before use, so the next import or export starts from
            // it even if this import fails.
            _excelVariablesHelper.VariablesImportLastFile = _openFileDialog.FileName;

            return _excelVariablesHelper.VariablesImportLastFile;
        }

        /// <summary>
        /// Rows are handled in file order. Unknown contexts and contexts that refuse new variables
        /// are skipped with an error, and the loop carries on. A cancelled conflict stops the loop,
        /// and rows after it are never looked at.
        /// </summary>
        private void CreateNewVariables(IVariableContext rootContext, IEnumerable<StandardVariable> importedVariables, ImportResults importResults)
        {
            // One instance for the whole loop, so ApplyToAllVariables and SelectedAction set in
            // the first conflict dialog carry over to later conflicts.
            ImportVariableConflictDialogViewModel dialogViewModel = new ImportVariableConflictDialogViewModel(_messageBoxService);
            foreach (StandardVariable importedVariable in importedVariables)
            {
                IVariableContext variableContainer = rootContext.GetDescendentContext(importedVariable.ContextFullName);
                if (variableContainer == null)
                {
                    importResults.SkippedVariablesCount++;
                    importResults.Errors.Add(string.Format(PortalTexts.VariablesImportFromExcel_FailedUnknownContext, importedVariable.ContextFullName));
                    continue;
                }

                // Names are compared with ==, which is exact and case-sensitive, so "Speed" and
                // "speed" do not clash.
                VariableViewModel existingVariableWithSameName = variableContainer.Variables.FirstOrDefault(v => v.Name == importedVariable.Name);
                if (existingVariableWithSameName == null)
                {
                    if (CreateVariableOnContext(variableContainer, importedVariable, importResults))
                        importResults.CreatedCount++;

                    continue;
                }
                // A false result means the user cancelled; the import stops, and the counts
                // gathered so far are still shown.
                if (TryOverwriteExistingVariableFromUser(variableContainer, existingVariableWithSameName, importedVariable, dialogViewModel, importResults) == false)
                    return;
            }
        }

        /// <summary>
        /// Applies the chosen conflict action and returns false only for Cancel or an unhandled
        /// action, which stops the whole import. For example, a Skip adds one to SkippedByUserCount
        /// and returns true, so the next row is processed.
        /// </summary>
        private bool TryCreateVariable(IVariableContext currentContext, VariableViewModel existingVariable, StandardVariable variableToBeCreated, ImportVariableAction action, 
            string newVariableName, ImportResults importResults)
        {     
            switch (action)
            {
                case ImportVariableAction.Rename:
                    variableToBeCreated.Name = newVariableName;
                    if (CreateVariableOnContext(currentContext, variableToBeCreated, importResults))
                        importResults.RenamedCount++;

                    break;
                case ImportVariableAction.Overwrite:
                    bool canOverwriteVariable = currentContext.CanOverwriteVariable(existingVariable, variableToBeCreated);
                    // A refused overwrite is counted as failed but returns true, so the import
                    // goes on with the next row.
                    if (canOverwriteVariable == false)
                    {
                        importResults.FailedCount++;
                        return true;
                    }
                    // EditProperties runs only when OverwriteVariable returns a view model.
                    currentContext.OverwriteVariable(existingVariable, variableToBeCreated)?.EditProperties();
                    importResults.OverwrittenCount++;
                    break;
                case ImportVariableAction.Skip:
                    importResults.SkippedByUserCount++;
                    break;
                case ImportVariableAction.Cancel:
                    return false;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Counts the clash, then asks the user unless an earlier dialog chose apply-to-all. In
        /// that case the earlier SelectedAction is reused with a freshly generated unique name.
        /// </summary>
        private bool TryOverwriteExistingVariableFromUser(IVariableContext currentContext, VariableViewModel existingVariableWithSameName, StandardVariable variableToBeImported, ImportVariableConflictDialogViewModel importVariableConflictDialogViewModel, ImportResults importResults)
        {
            importResults.ConflictsCount++;

            VariableViewModel importedVariable = CreateVariableViewModel(currentContext, variableToBeImported);
            if (importedVariable == null)
            {
                // An unknown type is reported but returns true, so this row is dropped and the
                // import continues; it is not added to any skip count.
                importResults.Errors.Add("Unknown variable type '" + variableToBeImported.Type + "'.");
                return true;
            }

            // Proposed name for a Rename, taken from the context so it does not clash with an
            // existing variable there.
            String newVariableName = currentContext.CreateUniqueName(importedVariable.Name);
            
            if (importVariableConflictDialogViewModel.ApplyToAllVariables == false)  // i.e. there is still a dialog to show
            {
                importVariableConflictDialogViewModel.Init(existingVariableWithSameName, importedVariable, newVariableName, currentContext);
                
                bool? userResponse = _uiVisualizerService.ShowDialog(nameof(ImportVariableConflictDialogViewModel), importVariableConflictDialogViewModel);
                // Closing the dialog without confirming (null or false) cancels the rest of the
                // import.
                if (userResponse == null || userResponse.Value == false)
                    return false;

                // The user may have edited the proposed name in the dialog.
                newVariableName = importVariableConflictDialogViewModel.NewName;
            }

            if (TryCreateVariable(currentContext, existingVariableWithSameName, variableToBeImported, importVariableConflictDialogViewModel.SelectedAction, newVariableName, importResults) == false)
                return false;

            return true;
        }

        /// <summary>
        /// Returns a view model only for a primitive type or a known struct type; null tells the
        /// caller the type is unknown.
        /// </summary>
        private VariableViewModel CreateVariableViewModel(IVariableContext currentContext, StandardVariable importedVariable)
        {
            if (VariableService.PrimitiveTypes.Any(p => p == importedVariable.Type) || _variableService.StructVariableTypes.Any(v => v.Type == importedVariable.Type))
                return new VariableViewModel(importedVariable, currentContext);

            return null;
        }

        /// <summary>
        /// Returns true when the variable was added. When it returns false, the reason has already
        /// been recorded and counted, as skipped or as failed.
        /// </summary>
        private bool CreateVariableOnContext(IVariableContext currentContext, StandardVariable variableToBeCreated, ImportResults importResults)
        {
            if (currentContext.CanCreateVariable == false)
            {
                importResults.SkippedVariablesCount++;
                importResults.Errors.Add(string.Format(PortalTexts.VariablesImportFromExcel_FailedCannotCreateVariable, variableToBeCreated.Name, variableToBeCreated.ContextFullName));
                return false;
            }

            // Primitive types are added as the imported object itself.
            Variable variable = variableToBeCreated;
            if (VariableService.PrimitiveTypes.All(p => p != variableToBeCreated.Type))
            {
                StructVariableType selectedType = _variableService.StructVariableTypes.FirstOrDefault(v => v.Type == variableToBeCreated.Type);
                // Struct types are rebuilt from their StructVariableType definition, which keeps
                // only the imported name; the other imported values are not passed on.
                variable = _variableService.CreateVariable(selectedType, variableToBeCreated.Name, string.Empty);
                if (variable == null)
                {
                    importResults.FailedCount++;
                    importResults.Errors.Add("Unknown variable type '" + variableToBeCreated.Type + "'.");
                    return false;
                }
            }
                
            // Opens the property editor for the new variable when AddVariable returns a view
            // model.
            currentContext.AddVariable(variable)?.EditProperties();

            return true;
        }
    }
}
