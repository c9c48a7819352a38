using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.IOs
{
    /// <summary>
    /// A device that holds IO slots.
    /// </summary>
    public interface IIONode
    {
        string Name { get; }

        IEnumerable<IIOSlot> Slots { get; }

        /// <summary>
        /// Takes the given slot out of this node's Slots.
        /// </summary>
        void RemoveSlot(IIOSlot slot);
    }
}
