/*
 * Extends Actipro's reflection-based data factory so objects implementing IPropertyOwner show
 * their dynamic Property list next to their reflected CLR properties. Collection and child
 * properties can also be shaped through an attribute and a converter. GetProperties appends one
 * PropertyDataAccessor per browsable owner property, except two names handled elsewhere. A
 * collection gets a CollectionHeaderPropertyDescriptorDataAccessor only when its reflected
 * property holds an IList and carries CollectionHeaderItemAttribute. CreatePropertyDataAccessor
 * drops any child whose name the parent's CollectionHidePropertyConverter lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;
using TelriRa.AutomationPortal.Api.PropertyGrid.Converters;

namespace TelriRa.AutomationPortal.PropertyGrid.Private
{
    class PropertyDataFactory : TypeReflectionFactory
    {
        protected override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            // The reflected accessors come first, and the owner's dynamic properties are appended
            // after them.
            var properties = base.GetProperties(value, options);

            // The base may return null, so a fresh list is used instead; an owner with no
            // reflected properties but three browsable Property items then yields a list of three.
            IList<IPropertyDataAccessor> iPropertyData = properties ?? new List<IPropertyDataAccessor>();
            if (value is IPropertyOwner propertyOwner)
            {
                foreach (var prop in propertyOwner.Properties)
                {
                    // Skip properties that we will display some other way.
                    if (prop.Name == "Comment" || prop.Name == "BfiParameterCollection")
                    {
                        continue;
                    }
                    
                    // Non-browsable properties are left out of the grid entirely.
                    if (prop.IsBrowsable)
                    {
                        iPropertyData.Add(new PropertyDataAccessor(prop, propertyOwner));
                    }
                }
            }

            return iPropertyData;
        }

        protected override IPropertyDataAccessor CreateCollectionPropertyDataAccessor(IPropertyDataAccessor parent,
            object value,
            System.ComponentModel.PropertyDescriptor propertyDescriptor)
        {

            // With no object there is nothing to reflect on, so the base builds its default
            // accessor.
            if (value == null)
            {
                return base.CreateCollectionPropertyDataAccessor(parent, null, propertyDescriptor);
            }
            // The CLR property is looked up by the descriptor's name on the runtime type, and a
            // name matching no public property yields null.
            var property = value.GetType().GetProperty(propertyDescriptor.Name);

            if (property == null)
            {
                return base.CreateCollectionPropertyDataAccessor(parent, value, propertyDescriptor);
            }

            // The check uses the current value, so a null value or a sequence that is not an IList
            // keeps the default accessor.
            if (!(property.GetValue(value) is IList))
            {
                return base.CreateCollectionPropertyDataAccessor(parent, value, propertyDescriptor);
            }

            var collectionHeaderAttribute = property.GetCustomAttribute<CollectionHeaderItemAttribute>();
            // Only properties marked with the attribute get the header accessor, and the attribute
            // instance is passed to it.
            if (collectionHeaderAttribute == null)
            {
                return base.CreateCollectionPropertyDataAccessor(parent, value, propertyDescriptor);
            }

            return new CollectionHeaderPropertyDescriptorDataAccessor(value,
                propertyDescriptor,
                collectionHeaderAttribute);
        }
    
        protected override IPropertyDataAccessor CreatePropertyDataAccessor(IPropertyDataAccessor parent,
            object value, 
            System.ComponentModel.PropertyDescriptor propertyDescriptor)
        {
            if (parent?.Converter is CollectionHidePropertyConverter propertyHideConverter)
            {
                // Matching ignores case in the current culture, so "name" in PropertiesToHide
                // hides a child descriptor called "Name", and that child gets no accessor.
                if (propertyHideConverter.PropertiesToHide.Any(p => p.Equals(propertyDescriptor.Name,
                    System.StringComparison.CurrentCultureIgnoreCase)))
                {
                    return null;
                }
            }
            return base.CreatePropertyDataAccessor(parent, value, propertyDescriptor);
        }
    }
}
