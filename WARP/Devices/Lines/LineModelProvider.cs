/*
 * Exported through MEF as the model provider for line portal objects. Provide turns a portal
 * object dropped on the canvas into a Line model placed at the drop point.
 */
namespace TelriRa.AutomationPortal.Devices.Lines
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;

    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Devices;
    using TelriRa.AutomationPortal.Api.Workspace.Providers;
    using TelriRa.AutomationPortal.Workspace.Private.Models;

    /// <inheritdoc />
    [Export(typeof(IModelBaseProvider))]
    internal class LineModelProvider : IModelBaseProvider
    {
        /// <inheritdoc />
        public Type SupportedType => typeof(LinePortalObject);

        /// <inheritdoc />
        public ModelBase Provide(IPortalObject portalObject, Point dropPoint)
        {
            // Start is the local origin and End is 50 units along X, so a drop at (100, 40) gives
            // a horizontal 50-unit line with Left 100 and Top 40.
            return new Line
                       {
                           PortalObject = portalObject,
                           Left = dropPoint.X,
                           Top = dropPoint.Y,
                           Start = new Point(),
                           End = new Point() + new Vector(50, 0),
                       };
        }
    }
}
