using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.Builder
{
    /// <summary>
    /// A generate, regenerate, deploy or retrieve command of the builder (see <see cref="IBuildCommandProvider"/>).
    /// </summary>
    internal interface IBuildCommand : IAsyncCommand
    {
        /// <summary>
        /// Lets callers make bound controls re-query CanExecute after state changes.
        /// </summary>
        void RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Base of commands that decide themselves when they can run and tell it through <see cref="RaiseCanExecuteChanged"/>.
    /// </summary>
    internal abstract class AbstractCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public void RaiseCanExecuteChanged()
        {
            // The event is null while nobody is subscribed.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
