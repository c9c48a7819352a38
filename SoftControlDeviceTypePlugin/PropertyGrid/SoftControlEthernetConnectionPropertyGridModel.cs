/*
 * Exposes the Ethernet connection type of a SoftControlEthernetConnectionObject as one editable
 * property grid entry, and is published to MEF under IPropertyGridModel so the portal can pick it
 * up.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using TelriRa.SoftControlDeviceTypePlugin.Api;

namespace TelriRa.SoftControlDeviceTypePlugin.PropertyGrid
{
    [Export(typeof(IPropertyGridModel))]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated through MEF.")]
    internal class SoftControlEthernetConnectionPropertyGridModel : PropertyGridModel<SoftControlEthernetConnectionObject>
    {
        /// <summary>
        ///     The Ethernet type.
        /// </summary>
        [CategoryResource("PropertyGrid_Category_EthernetConnectionSettings", typeof(ApiTexts))]
        [DisplayNameResource("PropertyGrid_Property_Owner", typeof(ApiTexts))]
        public SoftControlEthernetConnectionType SoftControlEthernetConnectionType
        {
            // Nothing is cached here: every read and write goes straight through Model, so the
            // grid shows the object's current value and edits land on the object immediately.
            get { return Model.SoftControlEthernetConnectionType; }
            set { Model.SoftControlEthernetConnectionType = value; }
        }
    }
}
