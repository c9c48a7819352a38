using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Variables.Interfaces;
using TelriRa.Common.Messages;
using Cinch;

namespace TelriRa.AutomationPortal.Variables.Services
{
    [Export(typeof(IDisplayImportResultsService))]
    internal class DisplayImportResultsService : IDisplayImportResultsService
    {
        private readonly IMessageService _messageService;
        private readonly IMessageBoxService _messageBoxService;

        [ImportingConstructor]
        public DisplayImportResultsService(IMessageService messageService, IMessageBoxService messageBoxService)
        {
            _messageService = messageService;
            _messageBoxService = messageBoxService;
        }

        public void ShowImportResults(ImportResults importResults)
        {
            ShowOutputResults(importResults);
            AskUserForConfirmation(importResults);
        }

        private void ShowOutputResults(ImportResults importResults)
        {
            _messageService.ClearMessages();

            foreach (var variableWithException in importResults.VariablesWithExceptions)
            {
                _messageService.AddMessage($"VariablesImport.VariableImportException", variableWithException, LogLevel.Error);
            }

            if (importResults.VariablesThatWereAlreadyAdded > 0)
            {
                _messageService.AddMessage($"VariablesImport.VariableImportException", string.Format("VariablesImport.VariablesAlreadyAdded", importResults.VariablesThatWereAlreadyAdded), LogLevel.Warning);
            }
        }

        private void AskUserForConfirmation(ImportResults importResults)
        {
            var message = $"Importing variables{System.Environment.NewLine}";

            if (DoesImportResultsContainWarningMessage(importResults))
            {
                message += CreateMessageLine("ImportingVariable.VariablesImportedWithChangedType", importResults.SuccessfulImportsUsingFallbackDataType, "ImportingVariable.ChangedTypeScope");
                message += CreateMessageLine("ImportingVariable.VariablesImportedWithFixedStructure", importResults.SuccessfulImportsUsingFallbackStructure);
                message += CreateMessageLine("ImportingVariable.VariablesImportedWithDefaultInitialValue", importResults.SuccessfulImportsUsingFallbackDefaultInitialValue);
            }
            else
            {
                message += System.Environment.NewLine + "ImportingVariable.AllVariablesImportedSuccessfully";
            }

            message += CreateMessageLine("ImportingVariable.VariablesImportedSuccessfully", importResults.NewVariables);
            message += CreateMessageLine("ImportingVariable.VariablesNotImported", importResults.AlreadyExcistingVariables);
            message += CreateMessageLine("ImportingVariable.InvalidVariables", importResults.InvalidVariables);
            
            if (importResults.VariablesWithExceptions.Any())
            {
                message += System.Environment.NewLine + System.Environment.NewLine + "ImportingVariable.ClickDetailsToReadDetailsAboutFallback";
                _messageBoxService.ShowWarning(message);
            }
            else
            {
                _messageBoxService.ShowInformation(message);
            }
        }

        private static bool DoesImportResultsContainWarningMessage(ImportResults importResults)
        {
            return importResults.SuccessfulImportsUsingFallbackDataType +
                   importResults.SuccessfulImportsUsingFallbackStructure +
                   importResults.SuccessfulImportsUsingFallbackDefaultInitialValue > 0;
        }

        private static string CreateMessageLine(string message, int numberOfVariables, string scope = null)
        {
            if (numberOfVariables == 0)
            {
                if (string.IsNullOrWhiteSpace(scope))
                {
                    return string.Empty;
                }

                return System.Environment.NewLine + "ImportingVariable.SingleVariableImportedWithNewStructure" + scope + "ImportingVariable.ScopeSuffix";
            }

            if (numberOfVariables == 1)
            {
                return System.Environment.NewLine + message + "ImportingVariable.SingleVariableSuffix";
            }

            return string.Format("{0}{1} ({2})", System.Environment.NewLine, message, numberOfVariables);
        }
    }
}
