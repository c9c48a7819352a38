/*
 * Holds a settable reference to the main window for other code to reach.
 */
namespace TelriRa.AutomationPortal
{
    public interface IMainWindowService
    {
        IMainWindow MainWindow { get; set; }
    }
}
