using System;
using System.ComponentModel;

namespace IoT.TelemetrySelector.ViewModels
{
    /// <summary>
    /// The TelemetryItemViewModel.
    /// </summary>
    /// <seealso cref="INotifyPropertyChanged" />
    public sealed class TelemetryItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The is selected.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// The is enabled.
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// The identifier.
        /// </summary>
        private Guid _id;

        /// <summary>
        /// The name.
        /// </summary>
        private string _name;

        /// <summary>
        /// The on property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The event is raised only on a real change. The selector view model copies
                // IsSelected changes to other items, so this check also stops the copying from
                // going on without end.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(PropertyChangeArgs.IsSelected);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // As with IsSelected, setting the same value raises no event.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged(PropertyChangeArgs.IsEnabled);
                }
            }
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    // Unlike the other properties, this builds a new args instance on every
                    // change.
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id)));
                }
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _name; }
            set
            {
                // The comparison ignores case. Changing only the case, for example "Tag" to "TAG",
                // keeps the old value and raises no event.
                if (!string.Equals(_name, value, StringComparison.OrdinalIgnoreCase))
                {
                    _name = value;
                    OnPropertyChanged(PropertyChangeArgs.Name);
                }
            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // With no subscribers this does nothing.
            PropertyChanged?.Invoke(this, e);
        }
    }
}
