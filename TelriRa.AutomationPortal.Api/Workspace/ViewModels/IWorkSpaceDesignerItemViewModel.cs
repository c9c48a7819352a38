/*
 * Declares a designer item view model exposing an id, model, portal object, lock state and z-index
 * group, with settable selection, z-order, highlight and fade flags.
 */
using System;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Drawing;

namespace TelriRa.AutomationPortal.Api.Workspace.ViewModels
{
    public interface IWorkSpaceDesignerItemViewModel
    {
        Guid Id { get; }
        ModelBase Model { get; }
        bool IsSelected { get; set; }
        bool IsLocked { get; }
        int ZIndex { get; set; }
        WorkspaceZIndexGroup ZIndexGroup { get; }
        IPortalObject PortalObject { get; }
        bool IsHighlighted { get; set; }
        bool IsFaded { get; set; }
    }
}
