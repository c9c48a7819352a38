namespace TelriRa.Common.Mvvm
{
    using System;

    using TelriRa.CommonSystemServices;

    using Microsoft.Practices.Prism;

    /// <summary>
    /// Base class for view models that can be active.
    /// </summary>
    [CLSCompliant(false)]
    public abstract class ActiveAwareViewModelBase : ViewModelBase, IActiveAware
    {
        private EventHandler isActiveChanged;

        /// <summary>
        /// Executed when active.
        /// </summary>
        protected virtual void Activate()
        {
        }

        /// <summary>
        /// Executed when deactivated.
        /// </summary>
        protected virtual void Deactivate()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        public bool IsActive
        {
            // The stored value is keyed "IsActive" through the caller's member name.
            get
            {
                return this.GetValue<bool>();
            }

            set
            {
                // SetValue returns false when the value is unchanged, so assigning the current
                // value runs no hook and raises no event.
                if (this.SetValue(value))
                {
                    if (value)
                    {
                        this.Activate();
                    }
                    else
                    {
                        this.Deactivate();
                    }

                    // Raised after Activate or Deactivate, so handlers see the state those hooks
                    // leave behind.
                    this.isActiveChanged.Fire(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when IsActive changes.
        /// </summary>
        public event EventHandler IsActiveChanged
        {
            add
            {
                this.isActiveChanged += value;
            }

            remove
            {
                this.isActiveChanged -= value;
            }
        }
    }
}
