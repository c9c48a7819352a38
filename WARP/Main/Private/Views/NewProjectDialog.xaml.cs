using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Cinch;

namespace TelriRa.AutomationPortal.Main.Private.Views
{
    /// <summary>
    /// Interaction logic for NewProjectDialog.xaml
    /// </summary>
    [PopupNameToViewLookupKeyMetadata("NewProjectDialogViewModel", typeof(NewProjectDialog))]
    internal partial class NewProjectDialog : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>        
        public NewProjectDialog()
        {
            InitializeComponent();

            // The handler uses m_NameTextBox, which InitializeComponent creates above.
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Sets the focus to the name textbox.
        /// </summary>
        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            // Focus waits for Loaded, because the textbox cannot take keyboard focus before the
            // window is shown.
            m_NameTextBox.Focus();
        }
    }
}
