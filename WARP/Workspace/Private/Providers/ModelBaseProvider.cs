/*
 * Turns a portal object dropped on the workspace into a WorkspaceDevice model. SupportedType ties
 * this MEF-exported provider to IPortalObject.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Workspace.Providers;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using System;
using System.ComponentModel.Composition;
using System.Windows;

namespace TelriRa.AutomationPortal.Workspace.Private.Providers
{
    [Export(typeof(IModelBaseProvider))]
    internal class ModelBaseProvider : IModelBaseProvider
    {
        public Type SupportedType => typeof(IPortalObject);

        public ModelBase Provide(IPortalObject portalObject, Point dropPoint)
        {
            // The drop point becomes the device's top-left corner.
            return new WorkspaceDevice
            {
                PortalObject = portalObject,
                Left = dropPoint.X,
                Top = dropPoint.Y
            };
        }
    }
}
