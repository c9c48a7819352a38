/*
 * Declares a view model deriving from NotifyPropertyChanged that has only an empty constructor and
 * adds no state or behaviour.
 */
using TelriRa.AutomationPortal.Api.ComponentModel;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Api.Devices;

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
