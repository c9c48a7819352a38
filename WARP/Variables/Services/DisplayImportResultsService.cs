/*
 * Reports a variables import in two places. Each error goes to the messages window, replacing
 * earlier messages, and then a message box sums up the counts. The box is a warning when any error
 * exists and plain information otherwise.
 */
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
            // Clearing first means the window shows only this import's errors.
            _messageService.ClearMessages();

            foreach (var error in importResults.Errors)
            {
                _messageService.AddMessage("Variables import", error, LogLevel.Error);
            }
        }

        private void AskUserForConfirmation(ImportResults importResults)
        {
            var message = $"Importing variables{System.Environment.NewLine}";

            message += CreateMessageLine("Variables created", importResults.CreatedCount);
            message += CreateMessageLine("Variables created under a new name", importResults.RenamedCount);
            message += CreateMessageLine("Variables overwritten", importResults.OverwrittenCount);
            message += CreateMessageLine("Variables skipped", importResults.SkippedByUserCount);
            // Variables skipped by the import and failed ones are reported together; for example,
            // 2 skipped and 1 failed give "Variables not imported: 3".
            message += CreateMessageLine("Variables not imported", importResults.SkippedVariablesCount + importResults.FailedCount);

            if (importResults.Errors.Any())
            {
                // The pointer to the messages window is added only when errors were actually
                // listed there.
                message += System.Environment.NewLine + System.Environment.NewLine + "See the messages window for the details.";
                _messageBoxService.ShowWarning(message);
            }
            else
            {
                _messageBoxService.ShowInformation(message);
            }
        }

        private static string CreateMessageLine(string message, int numberOfVariables)
        {
            // Each line starts with its own line break, so the lines stack under the header. A
            // zero count yields nothing, so when every count is zero only the header shows.
            return numberOfVariables == 0 ? string.Empty : string.Format("{0}{1}: {2}", System.Environment.NewLine, message, numberOfVariables);
        }
    }
}
