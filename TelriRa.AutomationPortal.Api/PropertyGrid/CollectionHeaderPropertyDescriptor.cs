/*
 * Presents one element of a list as a read-only property-grid entry whose name is the element's
 * index, for example "0" or "3". The constructor reads the element and its runtime type once. It
 * then looks up, by reflection, the two properties that the header attribute names, one for the
 * display name and one for the description. DisplayName and Converter later read through those
 * lookups. Writes and resets are refused.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace TelriRa.AutomationPortal.Api.PropertyGrid
{
    using Attributes;
    using Converters;

    public class CollectionHeaderPropertyDescriptor : PropertyDescriptor
    {
        #region Construction

        public CollectionHeaderPropertyDescriptor(IList collection, int index, CollectionHeaderItemAttribute headerAttribute) : base(index.ToString(), null)
        {
            this.m_index = index;
            // The element must be non-null here, because the display-name and description lookups
            // are made on its runtime type.
            var dataType = collection[index].GetType();
            this.m_hideProperties = headerAttribute.HideProperties;
            this.m_componentType = collection.GetType();

            //Find display name property
            this.m_displayNameProperty = dataType.GetProperty(headerAttribute.DisplayNamePropertyName);
            // The element is captured now, so a later replacement in the list at this index is not
            // seen by this descriptor.
            this.m_item = collection[this.m_index];

            //Find description property
            this.m_descriptionProperty = dataType.GetProperty(headerAttribute.DescriptionPropertyName);
        }

        #endregion Construction

        #region PropertyDescriptor

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get { return this.m_componentType; }
        }

        public override string DisplayName
        {
            get
            {
                var propInfo = this.m_displayNameProperty;
                if (propInfo == null)
                    return null;
                // The property's value is turned into text, so a null value gives a null display
                // name.
                return propInfo.GetValue(this.m_item)?.ToString();
            }
        }

        public override object GetValue(object component)
        {
            // The component argument is ignored, and the element captured at construction is
            // always returned.
            return this.m_item;
        }

        public override TypeConverter Converter
        {
            get
            {
                // With hiding off, the base converter for the element's type is used unchanged.
                if (!this.m_hideProperties)
                    return base.Converter;
                
                // The converter receives the names of the display-name and description properties,
                // so both lookups must have found a property when hiding is on.
                return new CollectionHidePropertyConverter(new[] { m_displayNameProperty.Name, m_descriptionProperty.Name });
            }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override Type PropertyType
        {
            get { return this.m_item.GetType(); }
        }

        public override string Name
        {
            get { return this.m_index.ToString(); }
        }

        public override void ResetValue(object component)
        {
            throw new NotSupportedException();
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override void SetValue(object component, object value)
        {
            throw new NotSupportedException();
        }

        #endregion PropertyDescriptor

        #region Data Members

        private readonly int m_index;
        private readonly object m_item;
        private readonly PropertyInfo m_displayNameProperty;
        private readonly PropertyInfo m_descriptionProperty;
        private readonly bool m_hideProperties;
        private readonly Type m_componentType;

        #endregion Data Members
    }
}
