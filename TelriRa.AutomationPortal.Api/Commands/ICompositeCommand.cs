/*
 * A command that holds a list of child commands, lets them be registered or removed, and can raise
 * CanExecuteChanged on request.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace TelriRa.AutomationPortal.Api.Commands
{
    public interface ICompositeCommand : ICommand
    {
        void RegisterCommand(ICommand command);

        void UnregisterCommand(ICommand command);

        void RaiseCanExecuteChanged();

        IList<ICommand> RegisteredCommands { get; }
    }
}
