using System;
using System.Collections;
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.PropertyGrid.Attributes;

namespace TelriRa.AutomationPortal.Api.PropertyGrid.Converters
{
    /// <summary>
    /// Shows each item of a collection as one property whose name and description come from the
    /// item properties named by the <see cref="CollectionHeaderItemAttribute"/>.
    /// </summary>
    public class CollectionHeaderConverter : TypeConverter
    {
        private readonly CollectionHeaderItemAttribute m_HeaderItemAttribute;

        public CollectionHeaderConverter(CollectionHeaderItemAttribute headerItemAttribute)
        {
            m_HeaderItemAttribute = headerItemAttribute;
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// A value that is not an IList gives an empty collection. Otherwise there is one
        /// descriptor per item, in list order. Every item must be non-null, because its descriptor
        /// reads its type.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var collection = value as IList;
            var descriptors = new PropertyDescriptor[collection?.Count ?? 0];
            for (var index = 0; index < descriptors.Length; index++)
            {
                descriptors[index] = new CollectionHeaderPropertyDescriptor(collection, index, m_HeaderItemAttribute);
            }

            return new PropertyDescriptorCollection(descriptors);
        }
    }
}
