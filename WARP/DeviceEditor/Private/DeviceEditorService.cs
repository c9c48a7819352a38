/*
 * Holds the device currently being edited and whether device editing is turned on, and is shared
 * through MEF as IDeviceEditorService. Assigning a new SelectedDevice first raises the cancellable
 * SelectedDeviceChanging event. Only if no handler cancels does it store the device, raise
 * SelectedDeviceChanged and then send the property-change notification, in that order.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.Common.CommandLine;

namespace TelriRa.AutomationPortal.DeviceEditor.Private
{
    [Export(typeof(IDeviceEditorService))]
    class DeviceEditorService : NotifyPropertyChanged, IDeviceEditorService
    {
        bool isDeviceEditEnabled;
        Device editDevice;

        [ImportingConstructor]
        public DeviceEditorService(ICommandLineService commandLine)
        {
            // Editing is enabled only when a command line service was injected and its
            // CustomDevice switch is set; a null service gives false rather than an exception.
            IsDeviceEditEnabled = commandLine?.CheckSwitch(CommandLineSwitches.CustomDevice) == true;
        }

        /// <inheritdoc cref="IDeviceEditorService"/>
        public Device SelectedDevice
        {
            get { return editDevice; }
            set
            {
                // Assigning the device already selected returns early, so handlers see neither
                // event and no notification is sent.
                if (editDevice == value)
                    return;
                // A vetoed change returns here, leaving the old device selected and skipping both
                // the stored value and every later notification.
                if (!OnSelectedDeviceChanging(value))
                    return;

                editDevice = value;
                OnSelectedDeviceChanged(editDevice);

                FirePropertyChanged(nameof(SelectedDevice));
            }
        }

        /// <inheritdoc cref="IDeviceEditorService"/>
        public bool IsDeviceEditEnabled
        {
            get { return isDeviceEditEnabled; }
            set
            {
                if (isDeviceEditEnabled == value)
                    return;

                isDeviceEditEnabled = value;

                FirePropertyChanged(nameof(IsDeviceEditEnabled));
            }
        }

        public virtual bool OnSelectedDeviceChanging(Device selectedDevice)
        {
            var args = new SelectedDeviceChangedEventArgs(selectedDevice);
            SelectedDeviceChanging?.Invoke(this, args);

            // Any handler that sets Cancel on the shared args vetoes the change; with no
            // subscribers the change always goes ahead.
            return !args.Cancel;
        }

        public event EventHandler<SelectedDeviceChangedEventArgs> SelectedDeviceChanging;

        public virtual void OnSelectedDeviceChanged(Device selectedDevice)
        {
            SelectedDeviceChanged?.Invoke(this, new SelectedDeviceChangedEventArgs(selectedDevice));
        }

        public event EventHandler<SelectedDeviceChangedEventArgs> SelectedDeviceChanged;
    }
}
