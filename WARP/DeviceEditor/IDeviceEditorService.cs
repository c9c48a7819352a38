/*
 * Holds the device being edited and an edit-enabled flag, and raises separate events before and
 * after the selected device changes, both carrying SelectedDeviceChangedEventArgs.
 */
using TelriRa.AutomationPortal.Api.Devices;
using System;

namespace TelriRa.AutomationPortal.DeviceEditor
{
    internal interface IDeviceEditorService
    {
        Device SelectedDevice { get; set; }

        bool IsDeviceEditEnabled { get; set; }

        event EventHandler<SelectedDeviceChangedEventArgs> SelectedDeviceChanging;

        event EventHandler<SelectedDeviceChangedEventArgs> SelectedDeviceChanged;
    }
}
