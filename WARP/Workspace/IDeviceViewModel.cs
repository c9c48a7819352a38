/*
 * Describes a movable workspace device view model with a Guid id and its workspace device model.
 */
using System;
using TelriRa.AutomationPortal.Workspace.Private.Models;

namespace TelriRa.AutomationPortal.Workspace
{
    public interface IDeviceViewModel : IMovableItem
    {
        Guid Id { get; }

        WorkspaceDevice WorkspaceDevice { get; }
    }
}
