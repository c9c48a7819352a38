/*
 * Presents an IO slot device's slot type, power, pin count and struct name to a XAML view for
 * editing. Each property reads from and writes to the wrapped device directly, so the device holds
 * all the state. A setter raises a change notification only when the new value differs from the
 * current one. The view is located through a pack URI into this plugin's assembly.
 */
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace TelriRa.CoDeSysDeviceTypePlugin.DeviceEditor.Private
{
    internal class IOSlotDeviceEditorPartViewModel : NotifyPropertyChanged, IDeviceEditorPartViewModel
    {
        /// <summary>
        /// The pack URI must match the XAML's location inside this assembly, or the view cannot be
        /// loaded.
        /// </summary>
        private static readonly string dataTemplateUri =
            "pack://application:,,,/CoDeSysDeviceTypePlugin;component/DeviceEditor/View/IOSlotDeviceEditorPartView.xaml";

        private readonly IOSlotDevice slotDevice;
        private int sortIndex;

        public IOSlotDeviceEditorPartViewModel(IOSlotDevice slotDevice, int sortIndex)
        {
            // The sort index is stored exactly as given; no range is enforced.
            this.slotDevice = slotDevice;
            SortIndex = sortIndex;
        }

        public int SortIndex
        {
            get { return sortIndex; }
            private set { sortIndex = value; }
        }

        [Browsable(false)]
        public string DataTemplateUri
        {
            get { return dataTemplateUri; }
        }

        public event System.EventHandler Changed;

        #region Properties

        public SlotType SlotType
        {
            get { return slotDevice.SlotType; }
            set
            {
                if (slotDevice.SlotType == value)
                    return;
                slotDevice.SlotType = value;
                FirePropertyChanged("SlotType");
            }
        }

        public int Power
        {
            // Power is read and written through a cast to IODeviceBase rather than through the
            // slot device's own type.
            get { return ((IODeviceBase)slotDevice).Power; }
            set
            {
                if (((IODeviceBase)slotDevice).Power == value)
                    return;
                ((IODeviceBase)slotDevice).Power = value;
                FirePropertyChanged("Power");
            }
        }

        public int NumberOfPins
        {
            get { return slotDevice.NumberOfPins; }
            set
            {
                if (slotDevice.NumberOfPins == value)
                    return;
                slotDevice.NumberOfPins = value;
                FirePropertyChanged("NumberOfPins");
            }
        }

        public string StructName
        {
            get { return slotDevice.StructName; }
            set
            {
                if (slotDevice.StructName == value)
                    return;
                slotDevice.StructName = value;
                FirePropertyChanged("StructName");
            }
        }

        #endregion
    }
}
