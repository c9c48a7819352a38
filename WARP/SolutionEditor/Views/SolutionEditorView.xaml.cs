using System.Windows.Controls;

namespace TelriRa.AutomationPortal.SolutionEditor.Views
{
    /// <summary>
    /// The view for the solution editor.
    /// </summary>
    public partial class SolutionEditorView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the SolutionEditorView class.
        /// </summary>
        public SolutionEditorView()
        {
            // Loads the XAML-defined content. It must run before any named element of the view is
            // used.
            InitializeComponent();
        }
    }
}
