/*
 * Picks the bill-of-materials items from a container that fit the container's current property
 * values, and is exported through MEF as the IBomService. An item is kept unless one of its
 * conditions fails.
 */
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Bom;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace TelriRa.AutomationPortal.Bom.Private.ViewModels
{
    [Export(typeof(IBomService))]
    internal class BomService : IBomService
    {

        public IEnumerable<BomItem> GetBomItems(IBomItemContainer container)
        {
            List<BomItem> items = new List<BomItem>();
            foreach (BomItem bomItem in container.BomItems)
            {
                bool conditionMet = true;
                foreach (Condition condition in bomItem.Conditions)
                {
                    // The container must also implement IPropertyOwner, or this cast throws.
                    Property property = ((IPropertyOwner)container).Properties.FirstOrDefault(p => p.Name == condition.Property);
                    // A condition fails only when the container has the named property and its
                    // value differs. A condition naming a property the container lacks is skipped,
                    // so an item with no conditions is always kept.
                    if (property != null && property.Value != condition.Value)
                    {
                        conditionMet = false;
                    }
                }
                if (conditionMet)
                {
                    items.Add(bomItem);
                }
            }
            return items;
        }

    }
}
