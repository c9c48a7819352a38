/*
 * Holds one screen resolution as a WPF Size and reports each assignment through the inherited
 * property-changed notification.
 */
using TelriRa.AutomationPortal.Api.ComponentModel;
using System.Windows;

namespace TelriRa.IxDeviceTypePlugin.Api.Resolution
{
    /// <summary>
    /// Resolution settings.
    /// </summary>
    public class ResolutionSettings : NotifyPropertyChanged
    {
        private Size _resolution;

        public Size Resolution
        {
            get { return _resolution; }
            set
            {
                _resolution = value;
                // Called on every assignment, even when the new size equals the old one.
                FirePropertyChanged("Resolution");
            }
        }
    }
}
