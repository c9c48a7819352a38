using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    using System.ComponentModel;

    using Microsoft.Practices.Prism.Commands;

    using AutomationPortal.Api.Issues;

    using Common.Mvvm;

    /// <summary>
    /// A wrapper for <see cref="IssueContext"/> that enables various commands (like resolve and ignore) in the UI.
    /// </summary>
    internal class IssueContextViewModel : ViewModelBase
    {
        /// <summary>
        /// Every displayed value is read from this model on each access and not cached here, so it
        /// always shows the model's current state.
        /// </summary>
        private readonly IssueContext m_Model;

        private bool m_IsDirty;

        public IssueContextViewModel(IssueContext model)
        {
            this.m_Model = model;
            // Resolve and ignore act on the model directly. The view model sees the result only
            // through the model's change notifications, forwarded below.
            this.ResolveCommand = new DelegateCommand(model.Resolve);
            this.IgnoreCommand = new DelegateCommand(model.Ignore);
            // Removing only marks this view model dirty. Acting on the flag is left to whoever
            // observes IsDirty.
            this.RemoveCommand = new DelegateCommand(this.Dirty);
            // Forwards every model change under the same property name. This only refreshes
            // bindings while the pass-through properties keep the model's names.
            model.PropertyChanged += this.Dirty;
        }

        /// <summary>Gets the resolve command.</summary>
        public ICommand ResolveCommand { get; private set; }

        /// <summary>Gets the ignore command.</summary>
        public ICommand IgnoreCommand { get; private set; }

        /// <summary>Gets the remove command.</summary>
        public ICommand RemoveCommand { get; private set; }

        /// <summary>Gets or sets a value indicating whether the issue is resolved.</summary>
        public bool IsResolved
        {
            get
            {
                return this.m_Model.IsResolved;
            }

            set
            {
                this.m_Model.IsResolved = value;
                // Clearing the state also clears the dirty flag. Setting it leaves the flag
                // unchanged.
                if (!value)
                {
                    this.IsDirty = false;
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether the issue is ignored.</summary>
        public bool IsIgnored
        {
            get
            {
                return this.m_Model.IsIgnored;
            }

            set
            {
                this.m_Model.IsIgnored = value;
                if (!value)
                {
                    this.IsDirty = false;
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether this ViewModel is dirty.</summary>
        public bool IsDirty
        {
            get { return this.m_IsDirty; }
            set
            {
                // Raises a notification only when the value actually changes.
                if (this.m_IsDirty == value)
                {
                    return;
                }

                this.m_IsDirty = value;
                this.FirePropertyChanged("IsDirty");
            }
        }

        /// <summary>Gets the type of the issue.</summary>
        public IssueType Type
        {
            get
            {
                return this.m_Model.Type;
            }
        }

        /// <summary>Gets the header which prefixes the actual issue message.</summary>
        public string Header
        {
            get
            {
                return this.m_Model.Header;
            }
        }

        /// <summary>Gets the message which describes the actual issue.</summary>
        public string Message
        {
            get
            {
                return this.m_Model.Message;
            }
        }

        /// <summary>Gets the options available for resolving the issue.</summary>
        public IEnumerable<string> Options
        {
            get
            {
                return this.m_Model.Options;
            }
        }

        /// <summary>Gets or sets the selected option.</summary>
        public string SelectedOption
        {
            get
            {
                return this.m_Model.SelectedOption;
            }

            set
            {
                this.m_Model.SelectedOption = value;
            }
        }

        /// <summary>Gets the underlying model.</summary>
        public IssueContext Model
        {
            get
            {
                return this.m_Model;
            }
        }

        private void Dirty()
        {
            this.IsDirty = true;
        }

        private void Dirty(object sender, PropertyChangedEventArgs e)
        {
            // Passes the model's notification on unchanged and does not set IsDirty.
            this.FirePropertyChanged(e.PropertyName);
        }
    }
}
