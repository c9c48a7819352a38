/*
 * Gives the part number of a card.
 */
namespace TelriRa.AutomationPortal.Api.Devices
{
    public interface ICardDefinition
    {
        string PartNumber { get; }
    }
}
