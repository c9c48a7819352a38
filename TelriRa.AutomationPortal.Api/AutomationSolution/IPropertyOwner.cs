/*
 * Contract for objects that hold a list of Property items, receive change notices and look up
 * values with a fallback.
 */
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    public interface IPropertyOwner
    {
        List<Property> Properties { get; }

        void PropertyValueChanged(Property property);
        
        string GetPropertyValueOrDefault(string propertyName, string defaultValue);
    }
}
