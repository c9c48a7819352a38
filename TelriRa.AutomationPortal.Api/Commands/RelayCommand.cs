/*
 * An ICommand that passes the command parameter unchanged to the canExecute and execute delegates
 * given at construction.
 */
using System;
using System.Windows.Input;

namespace TelriRa.AutomationPortal.Api.Commands
{
    public class RelayCommand : ICommand
    {
        private readonly Predicate<object> m_CanExecute;
        private readonly Action<object> m_Execute;

        /// <summary>
        /// Both delegates are invoked without null checks, so each must be non-null.
        /// </summary>
        public RelayCommand(Predicate<object> canExecute, Action<object> execute)
        {
            m_CanExecute = canExecute;
            m_Execute = execute;
        }

        /// <summary>
        /// Forwards subscriptions to WPF's CommandManager.RequerySuggested, so bound controls
        /// re-check CanExecute whenever WPF requeries.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            return m_CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            m_Execute(parameter);
        }
    }
}
