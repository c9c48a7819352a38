/*
 * Serializable menu target kind with fixed numbers: Device 0, Connection 1, PortalObject 2.
 */
using System;

namespace TelriRa.AutomationPortal.Api.Menu
{
    [Serializable]
    public enum MenuItemTarget
    {
        Device = 0,
        Connection = 1,
        PortalObject = 2
    }
}
