using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// A command whose work is a task. (The portal's own; in Prism's namespace because its users import that one.)
    /// </summary>
    public interface IAsyncCommand : ICommand
    {
        /// <summary>
        /// Returns the task so callers can await the work and see its exceptions, which
        /// ICommand.Execute cannot give them.
        /// </summary>
        Task ExecuteAsync();
    }

    /// <summary>
    /// A command whose work is a task taking a <typeparamref name="T"/>.
    /// </summary>
    public interface IAsyncCommand<in T> : ICommand
    {
        Task ExecuteAsync(T parameter);
    }

    /// <summary>
    /// A delegate command that runs a task; <see cref="ICommand.Execute"/> starts it without waiting.
    /// </summary>
    public class AsyncDelegateCommand : DelegateCommandBase, IAsyncCommand
    {
        /// <summary>
        /// Kept alongside the base wrapper so ExecuteAsync can hand back the task itself; the
        /// wrapper given to the base discards it.
        /// </summary>
        private readonly Func<Task> executeMethod;

        /// <summary>
        /// With no condition supplied the command can always execute.
        /// </summary>
        public AsyncDelegateCommand(Func<Task> executeMethod)
            : this(executeMethod, () => true)
        {
        }

        /// <summary>
        /// The base only stores lambdas that call the delegates later, so the null check in the
        /// body still runs before executeMethod can be invoked.
        /// </summary>
        public AsyncDelegateCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
            : base(async o => await executeMethod(), o => canExecuteMethod())
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public Task ExecuteAsync()
        {
            return executeMethod();
        }
    }

    /// <summary>
    /// A delegate command that runs a task taking a <typeparamref name="T"/> (null becomes default(T)).
    /// </summary>
    public class AsyncDelegateCommand<T> : DelegateCommandBase, IAsyncCommand<T>
    {
        private readonly Func<T, Task> executeMethod;

        public AsyncDelegateCommand(Func<T, Task> executeMethod)
            : this(executeMethod, o => true)
        {
        }

        public AsyncDelegateCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod)
            : base(async o => await executeMethod(o == null ? default(T) : (T)o), o => canExecuteMethod(o == null ? default(T) : (T)o))
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public Task ExecuteAsync(T parameter)
        {
            return executeMethod(parameter);
        }
    }

    /// <summary>
    /// A delegate command that is active while its owner is (for composite commands that monitor activity).
    /// </summary>
    public class ActiveAwareDelegateCommand : DelegateCommand, IActiveAware
    {
        private readonly IActiveAware owner;

        public ActiveAwareDelegateCommand(IActiveAware owner, Action executeMethod, Func<bool> canExecuteMethod)
            : base(executeMethod, canExecuteMethod)
        {
            this.owner = owner ?? throw new ArgumentNullException(nameof(owner));
        }

        /// <summary>
        /// Reads and writes go straight to the owner, so setting this changes the owner's state for
        /// every other listener too.
        /// </summary>
        public bool IsActive
        {
            get => owner.IsActive;
            set => owner.IsActive = value;
        }

        /// <summary>
        /// Handlers are stored on the owner's event, so they fire whenever the owner raises it.
        /// </summary>
        public event EventHandler IsActiveChanged
        {
            add => owner.IsActiveChanged += value;
            remove => owner.IsActiveChanged -= value;
        }
    }
}
