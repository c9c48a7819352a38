/*
 * Declares one operation that sets a minimum window size from two integers.
 */
namespace TelriRa.IxDeviceTypePlugin
{
    public interface ISetIxWindowSizeSettings
    {
        void SetMinWindowSize(int x, int y);
    }
}
