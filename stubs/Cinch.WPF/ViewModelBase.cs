// Stand-in for Cinch v2 (Cinch.WPF): ViewModelBase and EditableValidatingViewModelBase, as the portal's view models use them.
namespace Cinch
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Base of view models: property change notification, disposal and the close request that a dialog window obeys.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised by <see cref="RaiseCloseRequest"/>; the UI visualizer closes the dialog showing this view model.</summary>
        internal event Action<bool?> CloseRequest;

        public void Dispose()
        {
            this.OnDispose();
        }

        protected virtual void OnDispose()
        {
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            this.NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            this.PropertyChanged?.Invoke(this, args);
        }

        /// <summary>Asks the dialog that shows this view model to close with the given result.</summary>
        protected void RaiseCloseRequest(bool? dialogResult)
        {
            this.CloseRequest?.Invoke(dialogResult);
        }
    }

    /// <summary>
    /// View model validated by <see cref="Rule"/>s; broken rules are reported to bindings through <see cref="IDataErrorInfo"/>.
    /// </summary>
    public abstract class EditableValidatingViewModelBase : ViewModelBase, IDataErrorInfo
    {
        private readonly List<Rule> rules = new List<Rule>();

        public bool IsValid => this.rules.All(r => !r.IsBroken(this));

        string IDataErrorInfo.Error => this.BrokenRules(null);

        string IDataErrorInfo.this[string columnName] => this.BrokenRules(columnName);

        protected void AddRule(Rule rule)
        {
            this.rules.Add(rule);
        }

        private string BrokenRules(string propertyName)
        {
            return string.Join(Environment.NewLine, this.rules.Where(r => r.PropertyName == propertyName && r.IsBroken(this)).Select(r => r.Description));
        }
    }
}
