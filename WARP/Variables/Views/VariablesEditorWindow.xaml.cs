namespace TelriRa.AutomationPortal.Variables.Views
{
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;
    using Cinch;

    /// <summary>
    /// Interaction logic for VariablesEditorWindow.xaml
    /// </summary>
    [Export]
    public partial class VariablesEditorWindow : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VariablesEditorWindow"/> class.
        /// </summary>
        public VariablesEditorWindow()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, which creates m_VariablesEditor; this control then
            // shares the editor's view model.
            this.DataContext = this.m_VariablesEditor.DataContext;
        }
    }
}
