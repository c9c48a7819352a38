/*
 * Extends the collection data accessor so that its entry converts through a header converter. That
 * converter is built from the header attribute passed in with the target and descriptor.
 */
using System.ComponentModel;

namespace TelriRa.AutomationPortal.Api.PropertyGrid
{
    using Attributes;
    using Converters;

    using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
    using System;

    public class CollectionHeaderPropertyDescriptorDataAccessor : CollectionPropertyDescriptorDataAccessor
    {
        public CollectionHeaderPropertyDescriptorDataAccessor(object target, PropertyDescriptor propertyDescriptor, CollectionHeaderItemAttribute headerItemAttribute)
            : base(target, propertyDescriptor)
        {
            this.m_headerItemAttribute = headerItemAttribute;
        }

        /// <summary>
        /// A new converter instance is built from the stored attribute on each read of this
        /// property.
        /// </summary>
        public override TypeConverter Converter => new CollectionHeaderConverter(this.m_headerItemAttribute);

        private readonly CollectionHeaderItemAttribute m_headerItemAttribute;
    }
}
