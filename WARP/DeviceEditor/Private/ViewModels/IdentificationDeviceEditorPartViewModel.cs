/*
 * Exposes a device's name, title, version and description as editable properties, writing straight
 * through to the IEditDevice held by the base class. Each setter ignores a value equal to the
 * current one. Otherwise it updates the device first and raises the change notification
 * afterwards, so listeners read the new value.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.PropertyGrid;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
    class IdentificationDeviceEditorPartViewModel : DeviceEditorPartViewModelBase
    {
        ObservableCollection<string> regions;

        /// <summary>
        /// The sortIndex argument is passed unchanged to the base class, together with the device.
        /// </summary>
        public IdentificationDeviceEditorPartViewModel(IEditDevice device, int sortIndex)
            : base(device, sortIndex)
        {
        }

        public string Name
        {
            get { return Device.Name; }
            set
            {
                // String equality compares contents, so retyping identical text raises no
                // notification and leaves the device untouched.
                if (Device.Name == value)
                    return;

                Device.Name = value;
                FirePropertyChanged(nameof(Name));
            }
        }

        public string Title
        {
            get { return Device.Title; }
            set
            {
                if (Device.Title == value)
                    return;

                Device.Title = value;
                FirePropertyChanged(nameof(Title));
            }
        }

        public string Version
        {
            get { return Device.Version; }
            set
            {
                if (Device.Version == value)
                    return;

                Device.Version = value;
                FirePropertyChanged(nameof(Version));
            }
        }

        /// <summary>
        /// The Editor attribute makes the property grid show Description in a multi-line editor
        /// instead of a single-line text box.
        /// </summary>
        [Editor(typeof(MultiLinePropertyEditor), typeof(PropertyEditor))]
        public string Description
        {
            get { return Device.Description; }
            set
            {
                if (Device.Description == value)
                    return;

                Device.Description = value;
                FirePropertyChanged(nameof(Description));
            }
        }

        public ObservableCollection<string> Regions
        {
            get { return regions; }
            private set { regions = value; }
        }
    }
}
