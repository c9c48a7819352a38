using TelriRa.AutomationPortal.Api.ComponentModel;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Api.AutomationSolution.Services.CustomUI;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.PortalCore.Api.Storage;

namespace TelriRa.AutomationPortal.AutomationSolution.Private.ViewModels
{
    class DeviceViewModel : NotifyPropertyChanged
    {
        #region Ctor

        public DeviceViewModel()
        {
        }

        #endregion
    }
}
