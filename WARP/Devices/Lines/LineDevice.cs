namespace TelriRa.AutomationPortal.Devices.Lines
{
    using System.Runtime.Versioning;
    using System.Xml.Serialization;

    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.Properties;

    /// <inheritdoc />
    public class LineDevice : Device
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LineDevice"/> class.
        /// </summary>
        public LineDevice()
        {
        }
    }
}
