/*
 * Marks a type exposing web server settings through a getter only.
 */
namespace TelriRa.IxDeviceTypePlugin.Api.WebServer
{
    public interface ISupportWebServer
    {
        WebServerSettings WebServerSettings { get; }
    }
}
