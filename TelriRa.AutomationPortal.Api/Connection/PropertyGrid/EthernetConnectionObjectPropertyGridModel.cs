using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.PropertyGrid;

namespace TelriRa.AutomationPortal.Api.Connection.PropertyGrid
{
    /// <summary>
    /// This class is the wrapper for using <see cref="EthernetConnectionObject"/> with a PropertyGrid.
    /// </summary>
    [Export(typeof(IPropertyGridModel))]
    public class EthernetConnectionObjectPropertyGridModel : PropertyGridModel<EthernetConnectionObject>
    {
    }
}
