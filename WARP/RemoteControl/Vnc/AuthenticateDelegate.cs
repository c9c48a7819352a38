/*
 * Declares a parameterless callback that returns a string for authentication.
 */
namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    public delegate string AuthenticateDelegate();
}
