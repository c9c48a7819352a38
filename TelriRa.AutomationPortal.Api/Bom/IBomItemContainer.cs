using System.Collections.Generic;
using TelriRa.AutomationPortal.Api.AutomationSolution;

namespace TelriRa.AutomationPortal.Api.Bom
{
    /// <summary>
    /// A portal object with bill-of-material items; an item counts when its conditions match the object's properties.
    /// </summary>
    public interface IBomItemContainer
    {
        /// <summary>
        /// Every item, whether or not its conditions match Properties.
        /// </summary>
        IEnumerable<BomItem> BomItems { get; }

        List<Property> Properties { get; }
    }
}
