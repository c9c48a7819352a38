/*
 * Gives the bill-of-material items of one item container.
 */
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.Bom
{
    public interface IBomService
    {
        IEnumerable<BomItem> GetBomItems(IBomItemContainer container);
    }
}
