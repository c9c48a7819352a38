/*
 * A property grid model for one supported type; it is given a portal object and raises
 * RefreshNeeded.
 */
using System;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.PropertyGrid
{
    public interface IPropertyGridModel
    {
        event EventHandler<EventArgs> RefreshNeeded;

        void SetModel(IPortalObject portalObject);

        Type GetSupportedType();
    }
}
