/*
 * Declares the bindable state of a device edit view: a changed flag, a data template path and an
 * image URI, with change notification through INotifyPropertyChanged.
 */
using TelriRa.AutomationPortal.Api.Devices;
using System.ComponentModel;

namespace TelriRa.AutomationPortal.DeviceEditor.Private.ViewModels
{
    // ReSharper disable once InconsistentNaming
    internal interface IEditDeviceViewModel : INotifyPropertyChanged
    {
        #region Properties...

        bool IsChanged { get; set; }

        string DataTemplatePath { get; set; }

        string ImageUri { get; set; }

        #endregion
    }
}
