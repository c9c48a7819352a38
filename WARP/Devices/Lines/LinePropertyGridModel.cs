namespace TelriRa.AutomationPortal.Devices.Lines
{
    using System.ComponentModel.Composition;

    using TelriRa.AutomationPortal.Api.PropertyGrid;

    /// <inheritdoc cref="IPropertyGridModel" />
    [Export(typeof(IPropertyGridModel))]
    internal class LinePropertyGridModel : PropertyGridModel<LinePortalObject>
    {
    }
}
