/*
 * Exposes a main window's document name, readable and settable by callers.
 */
namespace TelriRa.AutomationPortal
{
    public interface IMainWindow
    {
        string DocumentName { get; set; }
    }
}
