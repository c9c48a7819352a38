/*
 * Shows a servo amplifier object in the property grid as a read-only capacity read from its device
 * and a name that is read and written directly on the model.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

namespace TelriRa.ServoAmplifierDeviceTypePlugin.PropertyGrid
{
    [Export(typeof(IPropertyGridModel))]
    public class ServoAmplifierPropertyGridModel : PropertyGridModel<ServoAmplifierObject>
    {
        /// <summary>
        /// Without a setter the grid can only display the value.
        /// </summary>
        [Description("Capacity [W]")]
        public int Capacity
        {
            get
            {
                // Throws InvalidCastException if the model's device is not a ServoAmplifierDevice.
                var device = (ServoAmplifierDevice)Model.Device;

                return device.Capacity;
            }
        }

		[CategoryResource("PropertyGrid_Category_Identification", typeof(ApiTexts))]
		[DisplayNameResource("PropertyGrid_Property_Name", typeof(ApiTexts))]
        public string Name
        {
            get
            {
                return Model.Name;
            }
            set
            {
                // The value reaches the model unchanged; no checks are made here.
                Model.Name = value;
            }
        }
    }
}
