/*
 * Declares opening a VNC view in a document window by default, by address, by address and port, or
 * from an active address among several, plus registering and unregistering connections by address.
 */
namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    public interface IVncService
    {
        void OpenVncInDocumentWindow();

        void OpenVncInDocumentWindow(string ipAddress);

        void OpenVncInDocumentWindow(string ipAddress, int port);

        void OpenVncInDocumentWindowFromActiveIpAddress(string[] ipAddresses);

        void RegisterConnection(string ipAddress);

        void UnregisterConnection(string ipAddress);
    }
}
