using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.IOs
{
    /// <summary>
    /// A slot of an <see cref="IIONode"/> that holds IO pins.
    /// </summary>
    public interface IIOSlot
    {
        string Name { get; }

        SlotType SlotType { get; }

        IIONode Parent { get; set; }

        /// <summary>
        /// The raw value range of the slot's signals runs from RawMin to RawMax.
        /// </summary>
        double RawMin { get; }

        double RawMax { get; }

        /// <summary>
        /// The pins depend on protocolName, so callers pass the protocol they work with.
        /// </summary>
        IEnumerable<IIOPin> GetPins(string protocolName);
    }
}
