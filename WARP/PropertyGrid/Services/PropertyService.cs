/*
 * Reads and edits the named string properties of portal objects, exported through MEF as the
 * IPropertyService implementation. Each public method asserts that the object is an IPropertyOwner
 * and finds a property by exact name. It then changes the owner's Properties collection or the
 * property's value and calls PropertyValueChanged on the owner. Removal and value changes also set
 * IsBuildRequired on objects that are IBuildable.
 */
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.PropertyGrid.Services;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.PropertyGrid.Services
{
    [Export(typeof(IPropertyService))]
    internal class PropertyService : IPropertyService
    {
        private IPropertyOwner GetPropertyOwner(IPortalObject portalObject)
        {
            Assert.IsNotNull(portalObject, $"{nameof(portalObject)} cannot be null.");
            Assert.IsType<IPropertyOwner>(portalObject, $"{nameof(portalObject)} is not an {nameof(IPropertyOwner)}.");

            // Yields null for objects that are not IPropertyOwner; every public method checks for
            // that and returns without effect.
            return portalObject as IPropertyOwner;
        }

        private Property GetProperty(IPropertyOwner propertyOwner, string propertyName)
        {
            Assert.IsNotNull(propertyOwner, nameof(propertyOwner));
            Assert.IsNotNullOrWhiteSpace(propertyName, nameof(propertyName));

            // Name matching is exact and case-sensitive; with duplicate names the first in
            // collection order wins, and null means no match.
            return propertyOwner.Properties.FirstOrDefault(ns => ns.Name == propertyName);
        }

        private void SetBuildIsRequired(IPortalObject portalObject)
        {
            if (portalObject is IBuildable buildable)
            {
                buildable.IsBuildRequired = true;
            }
        }

        #region IPropertyService

        Property IPropertyService.GetProperty(IPortalObject portalObject, string propertyName)
        {
            var propertyOwner = GetPropertyOwner(portalObject);
            if (propertyOwner != null)
            {
                return GetProperty(propertyOwner, propertyName);
            }

            return null;
        }

        void IPropertyService.AddProperty(IPortalObject portalObject, Property property)
        {
            Assert.IsNotNull(property, nameof(property));

            var propertyOwner = GetPropertyOwner(portalObject);
            if (propertyOwner == null)
            {
                return;
            }

            // No check is made for an existing property of the same name, so a duplicate would be
            // shadowed by the earlier one in later lookups.
            propertyOwner.Properties.Add(property);
            propertyOwner.PropertyValueChanged(property);
        }

        void IPropertyService.RemoveProperty(IPortalObject portalObject, string propertyName)
        {
            var propertyOwner = GetPropertyOwner(portalObject);
            if (propertyOwner == null)
            {
                return;
            }

            Property property = GetProperty(propertyOwner, propertyName);
            if (property == null)
            {
                return;
            }

            propertyOwner.Properties.Remove(property);
            propertyOwner.PropertyValueChanged(property);
            // The build flag is set only after the owner has been notified, and only when a
            // property was actually removed.
            SetBuildIsRequired(portalObject);
        }

        void IPropertyService.SetPropertyValue(IPortalObject portalObject, string propertyName, string value)
        {
            var propertyOwner = GetPropertyOwner(portalObject);
            if (propertyOwner == null)
            {
                return;
            }

            Property property = GetProperty(propertyOwner, propertyName);
            if (property == null)
            {
                return;
            }

            // do nothing if no changes happened..
            if (property.Value == value)
            {
                return;
            }

            // Reached only when the text differs, since string == compares content; an unchanged
            // value therefore causes no notification and no build flag.
            property.Value = value;
            propertyOwner.PropertyValueChanged(property);
            SetBuildIsRequired(portalObject);
        }

        #endregion
    }
}
