/*
 * Core contract for workspace objects, which are observable, droppable and identified by a Guid.
 * Each has a name, an image, a backing device and device id, a drawing group, lock flags and a
 * font brush. It also has creation hooks and a step that attaches it to other portal objects
 * looked up by Guid.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Drawing;

namespace TelriRa.AutomationPortal.Api.Data
{
    public interface IPortalObject : INotifyPropertyChanged, IDropTarget, IIdentifiable
    {
        bool IsWorkspaceRootObject { get; }

        string Name { get; set; }

        string ImageUri { get; }

        IDevice Device { get; set; }

        string DeviceId { get; set; }

        WorkspaceZIndexGroup ZIndexGroup { get; }

        bool IsPositionLocked { get; set; }

        bool IsLocked { get; set; }

        Brush FontBrush { get; set; }

        bool NewerDeviceVersionExists { get; set; }

        void AttachToPortalObjects(Func<Guid, IPortalObject> portalObjectProvider);

        bool OnCreating();
        void OnCreated();
    }
}
