/*
 * Portal object contract for cloud services, combining portal, property-change, drop-target,
 * identity and connectable interfaces with one read-only cloud communication port.
 */
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using System.ComponentModel;

namespace TelriRa.ValriTec.WarpPlugin.Workspace
{
    public interface ICloudServicePortalObject : IPortalObject, INotifyPropertyChanged, IDropTarget, IIdentifiable, IConnectablePortalObject
    {
        ICommunicationPort CloudPort { get; }
    }
}
