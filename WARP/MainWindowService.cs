/*
 * Exported for MEF as IMainWindowService, holding one settable main-window reference that
 * importers can share and read.
 */
using System.ComponentModel.Composition;

namespace TelriRa.AutomationPortal
{
    [Export(typeof(IMainWindowService))]
    public class MainWindowService : IMainWindowService
    {
        private IMainWindow mainWindow;

        public IMainWindow MainWindow
        {
            get { return this.mainWindow; }
            set { this.mainWindow = value; }
        }
    }
}
