using System;

namespace TelriRa.AutomationPortal.Api.PropertyGrid.Attributes
{
    /// <summary>
    ///     Attribute used to specify display and description property name for the objects in collection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CollectionHeaderItemAttribute : Attribute
    {
        /// <summary>
        ///     Gets or sets a value indicating whether if the properties should be hidden in the property grid.
        /// </summary>
        public bool HideProperties { get; set; } = true;

        /// <summary>
        ///     Gets or sets the description name property.
        /// </summary>
        public string DescriptionPropertyName { get; set; }

        /// <summary>
        ///     Gets or sets the display name property.
        /// </summary>
        public string DisplayNamePropertyName { get; set; }
    }
}
