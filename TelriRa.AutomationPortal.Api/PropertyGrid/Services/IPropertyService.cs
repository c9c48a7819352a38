/*
 * Gets, adds, removes and sets the values of named properties on a portal object, with values
 * passed as strings.
 */
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.PropertyGrid.Services
{
    public interface IPropertyService
    {
        Property GetProperty(IPortalObject portalObject, string propertyName);

        void AddProperty(IPortalObject portalObject, Property property);

        void RemoveProperty(IPortalObject portalObject, string propertyName);

        void SetPropertyValue(IPortalObject portalObject, string propertyName, string value);
    }
}
