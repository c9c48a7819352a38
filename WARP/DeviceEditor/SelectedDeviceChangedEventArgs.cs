/*
 * Holds the device a selection change concerns, fixed at construction, inside a CancelEventArgs,
 * so handlers also get a settable Cancel flag.
 */
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.AutomationPortal.DeviceEditor
{
    public class SelectedDeviceChangedEventArgs : CancelEventArgs
    {
        private Device selectedDevice;

        public Device SelectedDevice
        {
            get
            {
                return this.selectedDevice;
            }
            private set
            {
                this.selectedDevice = value;
            }
        }

        public SelectedDeviceChangedEventArgs(Device selectedDevice)
        {
            this.SelectedDevice = selectedDevice;
        }
    }
}
