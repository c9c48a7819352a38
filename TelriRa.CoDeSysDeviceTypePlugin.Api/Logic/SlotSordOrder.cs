/*
 * Declares an internal enum with four values, in which Ascending is zero and therefore the
 * default.
 */
namespace TelriRa.CoDeSysDeviceTypePlugin.Api.Logic
{
    internal enum SlotSordOrder
    {
        Ascending,
        Descending,
        No,
        Yes
    }
}
