/*
 * A tool window control exported through MEF whose constructor only builds its XAML content; it
 * holds no state or logic of its own, so its behaviour comes from its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Cinch;

namespace TelriRa.AutomationPortal.Main.Private.Views.DockingWindows
{
    /// <summary>
    /// Interaction logic for RestorePointsToolWindow.xaml
    /// </summary>
    [Export]
    public partial class RestorePointsToolWindow : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>        
        public RestorePointsToolWindow()
        {
            InitializeComponent();
        }
    }
}
