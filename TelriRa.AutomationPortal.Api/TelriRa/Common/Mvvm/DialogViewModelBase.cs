namespace TelriRa.Common.Mvvm
{
    using System;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;

    using TelriRa.AutomationPortal.Api.ComponentModel;

    using Cinch;

    using Microsoft.Practices.Prism.Commands;

    /// <summary>
    /// Base class for Dialog view models.
    /// </summary>
    [CLSCompliant(false)]
    public abstract class DialogViewModelBase : EditableValidatingViewModelBase
    {
        /// <summary>
        /// Values read and written through GetValue and SetValue here live in this per-instance
        /// cache, keyed by property name.
        /// </summary>
        private readonly PropertyCache propertyCache;
        private readonly DelegateCommand okCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogViewModelBase"/> class.
        /// </summary>
        protected DialogViewModelBase()
        {
            this.propertyCache = new PropertyCache();

            // No can-execute predicate is given, so the command is always enabled and validity is
            // checked only when it runs.
            this.okCommand = new DelegateCommand(this.OnOk);
        }

        /// <summary>
        /// Gets the command that should be bound to an Ok button.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                return this.okCommand;
            }
        }

        /// <summary>
        /// Gets a value for the current dialogViewModel.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property that should be fetched. Will be automatically populated by the caller.
        /// </param>
        /// <typeparam name="T">
        /// The type of the property to fetch.
        /// </typeparam>
        /// <returns>
        /// The value of the current dialogViewModel.
        /// </returns>
        protected T GetValue<T>([CallerMemberName] string propertyName = "")
        {
            // The key is the calling member's name, so call this from a property getter or pass
            // the name explicitly.
            return this.propertyCache.GetValue<T>(propertyName);
        }

        /// <summary>
        /// Sets a dialogViewModel to the specified value, notifying any listeners that the value has changed if necessary.
        /// </summary>
        /// <param name="value">
        /// The value of the dialogViewModel.
        /// </param>
        /// <param name="propertyName">
        /// The name of the property that should be set. Will be automatically populated by the caller.
        /// </param>
        /// <typeparam name="T">
        /// The type of the property to set.
        /// </typeparam>
        /// <returns>
        /// A value indicating that the dialogViewModel has been updated (false if the property already had this value).
        /// </returns>
        protected bool SetValue<T>(T value, [CallerMemberName] string propertyName = "")
        {
            bool changed = this.propertyCache.SetValue(propertyName, value);
            // Listeners are notified only on an actual change, so repeated sets of the same value
            // raise nothing.
            if (changed)
            {
                this.NotifyPropertyChanged(propertyName);
            }

            return changed;
        }

        /// <summary>
        /// Raises <see cref="ViewModelBase.NotifyPropertyChanged"/> for the specified property.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property that changed. Will be automatically populated by the caller.
        /// </param>
        protected void FirePropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises <see cref="ViewModelBase.NotifyPropertyChanged"/> for the specified property.
        /// </summary>
        /// <param name="property">
        /// Lambda expression for the property that changed.
        /// </param>
        /// <typeparam name="T">
        /// Type of the property
        /// </typeparam>
        protected void FirePropertyChanged<T>(Expression<Func<T>> property)
        {
            // Use this form to raise for a different property, e.g. () => Total from the setter of
            // Quantity.
            this.NotifyPropertyChanged(property.GetName());
        }

        private void OnOk()
        {
            // An invalid dialog stays open on Ok; true is passed as the close result only when
            // valid.
            if (this.IsValid)
            {
                this.RaiseCloseRequest(true);
            }
        }
    }
}
