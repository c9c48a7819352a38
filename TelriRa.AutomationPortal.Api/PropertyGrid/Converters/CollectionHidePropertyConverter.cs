using System.ComponentModel;

namespace TelriRa.AutomationPortal.Api.PropertyGrid.Converters
{
    /// <summary>
    /// Expands a collection item in the property grid; the property data factory leaves out the
    /// properties named in <see cref="PropertiesToHide"/> (they are already shown in the item's header).
    /// </summary>
    public class CollectionHidePropertyConverter : ExpandableObjectConverter
    {
        public CollectionHidePropertyConverter(string[] propertiesToHide)
        {
            PropertiesToHide = propertiesToHide;
        }

        /// <summary>
        /// Names of item properties to leave out, e.g. the display-name and description names
        /// passed by CollectionHeaderPropertyDescriptor.
        /// </summary>
        public string[] PropertiesToHide { get; }
    }
}
