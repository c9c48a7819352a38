using System;
using System.Windows.Input;

namespace IoT.TelemetrySelector.Utilities
{
    /// <summary>
    /// A command that always can run and runs the given action.
    /// </summary>
    public sealed class RelayCommand : ICommand
    {
        private readonly Action<object> m_Execute;

        public RelayCommand(Action<object> execute)
        {
            // A null action is rejected here, so Execute never calls a null delegate.
            m_Execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        /// <summary>
        /// CanExecute is always true, so this event is never raised and subscribers are not kept.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => m_Execute(parameter);
    }
}
