using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.Devices;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    /// <summary>
    ///     Represents a BFI init property
    /// </summary>
    [System.Serializable]
    public class BFIInitProperty : ModbusInitProperty
    {
        /// <summary>
        ///     Default constructor
        /// </summary>
        public BFIInitProperty()
        {
            // Set here so every instance, including those XmlSerializer creates through this
            // parameterless constructor, carries the BFI value template key.
            ValueTemplateKey = "BFIInitPropertyValueTemplate";
        }

        /// <summary>
        ///     True if the init property is visible in device editor
        /// </summary>
        public override bool IsVisibleInDeviceEditor => false;

        /// <summary>
        ///     The value of the init property
        /// </summary>
        [XmlAttribute]
        public override string Value
        {
            // Written as an XML attribute rather than an element.
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }
    }
}
