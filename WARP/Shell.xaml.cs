using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;

namespace TelriRa.AutomationPortal
{
    /// <summary>
    /// The portal's main window, created by the <see cref="AppBootstrapper"/>; its view model is the
    /// "ShellViewModel", which decides whether the window may close.
    /// </summary>
    [Export]
    public partial class Shell : Window
    {
        private bool m_CanClose;

        public Shell()
        {
            InitializeComponent();
        }

        protected override async void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Close normally on the second pass, after the view model agreed, or when the
            // DataContext is not IClosable.
            if (m_CanClose || !(DataContext is IClosable closable))
            {
                return;
            }

            // Cancel now, because the event returns at the first await. Close is called again once
            // ClosingAsync returns true; false keeps the window open.
            e.Cancel = true;
            if (await closable.ClosingAsync())
            {
                m_CanClose = true;
                Close();
            }
        }
    }
}
