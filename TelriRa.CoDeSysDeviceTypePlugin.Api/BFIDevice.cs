using System.Collections.Generic;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CoDeSysPlugin.Contract.Connection;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    /// <summary>
    ///     Represents a BFI device
    /// </summary>
    [System.Serializable]
    public class BFIDevice : CodeSysSlaveDevice, IBFIDevice
    {
        /// <summary>
        ///     The relative path of the XML PropertyDescription file
        /// </summary>
        public string PropertyDescriptionRelativePath
        {
            // Kept in the base value store rather than an auto-property like the members below.
            // Files appends this value unchanged, so whatever is set here is listed as a device
            // file after the base and DevDesc files.
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        ///     Indicates whether the init parameters are added for this device or not
        /// </summary>
        public bool InitParametersAreAdded { get; set; }

        /// <summary>
        ///     PropertyDescription derived StructDefinitions (deserialized from  <see cref="PropertyDescriptionRelativePath" />)
        /// </summary>
        public List<SlotStructDefinition> StructDefinitions { get; set; }

        /// <summary>
        ///     Returns a list of files for this device
        /// </summary>
        public override IEnumerable<string> Files { get { return base.Files.Concat(new[] { PropertyDescriptionRelativePath }); } }
    }
}
