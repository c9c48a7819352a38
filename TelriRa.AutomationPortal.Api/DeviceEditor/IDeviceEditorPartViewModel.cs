using System;
using System.ComponentModel;

namespace TelriRa.AutomationPortal.Api.DeviceEditor
{
    /// <summary>
    /// One part (page section) of the device editor; its view is a data template loaded from <see cref="DataTemplateUri"/>.
    /// </summary>
    public interface IDeviceEditorPartViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// This is a separate event from PropertyChanged, which the interface already inherits.
        /// </summary>
        event EventHandler Changed;

        int SortIndex { get; }

        string DataTemplateUri { get; }
    }
}
