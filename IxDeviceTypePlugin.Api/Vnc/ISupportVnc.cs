/*
 * Marks a type carrying VNC settings that callers can read and replace.
 */
namespace TelriRa.IxDeviceTypePlugin.Api.Vnc
{
    public interface ISupportVnc
    {
        VncSettings VncSettings { get; set; }
    }
}
