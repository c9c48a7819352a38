namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
    using System.Collections.ObjectModel;

    using Api;
    using Api.DeviceEditor;
    using Api.AutomationSolution;
    using Api.Devices;

    /// <summary>
    /// Wrapper holding the properties of a device.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    class PropertiesViewModel : NotifyListChanged<Property>
    {
        /// <summary>
        /// Wraps device.Properties directly. Items are matched by reference, so properties with
        /// equal names and values still count as distinct entries.
        /// </summary>
        public PropertiesViewModel(IDevice device)
            : base(device.Properties, (a, b) => ReferenceEquals(a, b))
        {
        }

        /// <summary>
        /// Gets the properties list.
        /// </summary>
        public ObservableCollection<Property> Properties
        {
            // This is the same collection the base class keeps, not a copy.
            get { return this.Items; }
        }
    }
}
