// Stand-in for Prism 4 (Microsoft.Practices.Prism.Commands): delegate commands and the composite command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// An <see cref="ICommand"/> that calls delegates; <see cref="RaiseCanExecuteChanged"/> raises <see cref="CanExecuteChanged"/> on the UI thread.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly Action<object> executeMethod;
        private readonly Func<object, bool> canExecuteMethod;

        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException(nameof(executeMethod));
            }

            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// CanExecuteChanged keeps strong references to its handlers, and this base class does not
        /// implement IActiveAware. Prism's version holds handlers weakly and is active-aware. So a
        /// CompositeCommand that monitors activity would skip inactive delegate commands in Prism,
        /// while here they always count.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecuteMethod(parameter);
        }

        public void Execute(object parameter)
        {
            executeMethod(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(RaiseCanExecuteChanged));
                return;
            }

            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), o => canExecuteMethod())
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException(nameof(executeMethod));
            }
        }
    }

    /// <summary>
    /// A delegate command whose parameter is a <typeparamref name="T"/> (null becomes default(T)).
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, o => true)
        {
        }

        /// <summary>
        /// Prism rejects a T that is a non-nullable value type when the command is built. This stub
        /// accepts it and turns a null parameter into default(T).
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(o => executeMethod(o == null ? default(T) : (T)o), o => canExecuteMethod(o == null ? default(T) : (T)o))
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException(nameof(executeMethod));
            }
        }
    }

    /// <summary>
    /// Runs all registered commands. It can execute when every considered command can and there is at least one;
    /// when it monitors command activity, commands that are <see cref="IActiveAware"/> count only while active.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> registeredCommands = new List<ICommand>();
        private readonly bool monitorCommandActivity;

        public CompositeCommand()
        {
        }

        public CompositeCommand(bool monitorCommandActivity)
        {
            this.monitorCommandActivity = monitorCommandActivity;
        }

        /// <summary>
        /// Handlers are held strongly here, where Prism holds them through weak references.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public IList<ICommand> RegisteredCommands
        {
            get
            {
                lock (registeredCommands)
                {
                    return registeredCommands.ToList();
                }
            }
        }

        public virtual void RegisterCommand(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            if (command == this)
            {
                throw new ArgumentException("A composite command cannot be registered with itself.", nameof(command));
            }

            lock (registeredCommands)
            {
                if (registeredCommands.Contains(command))
                {
                    throw new InvalidOperationException("The command is already registered.");
                }

                registeredCommands.Add(command);
            }

            command.CanExecuteChanged += OnRegisteredCommandCanExecuteChanged;
            if (monitorCommandActivity && command is IActiveAware activeAware)
            {
                activeAware.IsActiveChanged += OnRegisteredCommandCanExecuteChanged;
            }

            OnCanExecuteChanged();
        }

        public virtual void UnregisterCommand(ICommand command)
        {
            bool removed;
            lock (registeredCommands)
            {
                removed = registeredCommands.Remove(command);
            }

            if (removed)
            {
                command.CanExecuteChanged -= OnRegisteredCommandCanExecuteChanged;
                if (command is IActiveAware activeAware)
                {
                    activeAware.IsActiveChanged -= OnRegisteredCommandCanExecuteChanged;
                }

                OnCanExecuteChanged();
            }
        }

        public virtual bool CanExecute(object parameter)
        {
            List<ICommand> commands = ConsideredCommands();
            return commands.Count > 0 && commands.All(c => c.CanExecute(parameter));
        }

        public virtual void Execute(object parameter)
        {
            foreach (ICommand command in ConsideredCommands())
            {
                command.Execute(parameter);
            }
        }

        protected virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private List<ICommand> ConsideredCommands()
        {
            return RegisteredCommands.Where(c => !monitorCommandActivity || !(c is IActiveAware activeAware) || activeAware.IsActive).ToList();
        }

        private void OnRegisteredCommandCanExecuteChanged(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }
    }
}
