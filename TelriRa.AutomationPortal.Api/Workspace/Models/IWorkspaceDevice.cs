/*
 * Declares a workspace device with a read-only id and portal object, plus settable position,
 * selection and z-order.
 */
using System;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Workspace.Models
{
    public interface IWorkspaceDevice
    {
        Guid Id { get; }
        double Left { get; set; }
        double Top { get; set; }
        IPortalObject PortalObject { get; }
        bool IsSelected { get; set; }
        int ZIndex { get; set; }
    }
}
