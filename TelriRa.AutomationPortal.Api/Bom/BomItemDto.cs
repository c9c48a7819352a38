using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Bom
{
    /// <summary>
    /// Values are copied once at construction, so later changes to the source item are not
    /// reflected.
    /// </summary>
    public class BomItemDto
    {
        /// <summary>
        /// Constructs a new item based on the component.
        /// </summary>
        /// <param name="bomItem">Any kind of <see cref="BomItem"/> implementation.</param>
        public BomItemDto(BomItem bomItem)
        {
            // Id is not copied, so a new item always has a null Id until a caller sets it; a null
            // bomItem throws here.
            Name = bomItem.Name;
            PartNumber = bomItem.PartNumber;
            Quantity = bomItem.Quantity;
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the item.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the part number of the item.
        /// </summary>
        public string PartNumber { get; set; }

        /// <summary>
        /// Gets or sets the quantity for the item.
        /// </summary>
        public double Quantity { get; set;}
    }
}
