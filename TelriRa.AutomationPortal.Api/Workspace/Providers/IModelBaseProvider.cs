using System;
using System.Windows;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Workspace.Providers
{
    /// <summary>
    /// Supports drag and drop to the workspace editors
    /// </summary>
    public interface IModelBaseProvider
    {
        Type SupportedType { get; }
        /// <summary>
        /// Point is the WPF System.Windows.Point, carrying the drop position into the model built.
        /// </summary>
        ModelBase Provide(IPortalObject portalObject, Point dropPoint);
    }
}
