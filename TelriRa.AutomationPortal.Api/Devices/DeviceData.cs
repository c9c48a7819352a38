/*
 * Pairs a device with a file name. Both are set once by the constructor, and this class never
 * calls the private setters anywhere else.
 */
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Devices
{
    public class DeviceData
    {
        private IDevice device;
        private string fileName;

        public DeviceData(IDevice device, string fileName)
        {
            Device = device;
            FileName = fileName;
        }

        public IDevice Device
        {
            get { return device; }
            private set { device = value; }
        }

        public string FileName
        {
            get { return fileName; }
            private set { fileName = value; }
        }
    }
}
