/*
 * A tool window control exported through MEF that, once its XAML is built, takes the data context
 * of its embedded messages view, so both bind against the same object.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Cinch;

namespace TelriRa.AutomationPortal.Main.Private.Views.DockingWindows
{
    /// <summary>
    /// Interaction logic for MessagesToolWindow.xaml
    /// </summary>
    [Export]
    internal partial class MessagesToolWindow : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>        
        public MessagesToolWindow()
        {
            InitializeComponent();

            // This must run after InitializeComponent, which creates m_MessagesView; before that
            // call the field is still null.
            ShareDataContext();
        }

        /// <summary>
        /// Share DataContext
        /// </summary>
        private void ShareDataContext()
        {
            DataContext = m_MessagesView.DataContext;
        }
    }
}
