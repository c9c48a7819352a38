namespace TelriRa.AutomationPortal.Api.IOs
{
    /// <summary>
    /// One input or output of an <see cref="IIOSlot"/>.
    /// </summary>
    public interface IIOPin
    {
        string IOAddressPath { get; }

        bool IsInput { get; }

        /// <summary>
        /// Settable, like IIOSlot.Parent, so the owning slot can be assigned after the pin exists.
        /// </summary>
        IIOSlot Parent { get; set; }
    }
}
