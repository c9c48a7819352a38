/*
 * Code-behind for the variables grid that keeps the selected variable scrolled into view and puts
 * a focused cell into edit mode with keyboard focus on its inner control. The scroll hook is wired
 * once in EndInit from the view model found in DataContext. The focus handler locates the cell's
 * control by a depth-first walk of the visual tree.
 */
namespace TelriRa.AutomationPortal.Variables.Views
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using ActiproSoftware.Windows.Controls.DataGrid;
    using TelriRa.AutomationPortal.Variables.ViewModels;
    using MEFedMVVM.Common;

    /// <summary>
    /// Interaction logic for VariablesEditor.xaml
    /// </summary>
    public partial class VariablesEditor : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VariablesEditor"/> class.
        /// </summary>
        public VariablesEditor()
        {
            this.InitializeComponent();
        }

        /// <inheritdoc/>
        public override void EndInit()
        {
            base.EndInit();
            // Only a DataContext already set when initialization ends is hooked, so a view model
            // assigned later gets no scroll subscription.
            if (!(this.DataContext is VariableEditorViewModel vm))
            {
                return;
            }

            vm.OnChanged(x => x.SelectedVariable).Do(viewModel =>
            {
                if (viewModel.SelectedVariable != null)
                {
                    // Invoking through the Dispatcher runs the scroll on the control's thread,
                    // whichever thread raises the change.
                    this.Dispatcher.Invoke(() =>
                    {
                        this.m_VariablesDataGrid.ScrollIntoView(viewModel.SelectedVariable);
                    });
                }
            });
        }

        private void VariablesDataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            // The exact type test also ignores focus that bubbles up from the editor inside a
            // cell, so focusing that editor below does not start editing again.
            if (e.OriginalSource.GetType() != typeof(DataGridCell))
            {
                return;
            }

            if (!(VariablesEditor.FindVisualChild<Control>(e.OriginalSource as DataGridCell) is Control control))
            {
                return;
            }

            ((DataGrid)sender).BeginEdit(e);
            control.Focus();
        }

        /// <summary>
        /// Each child is tested before its own descendants and the first match wins. The starting
        /// object itself is never tested, and null is returned when nothing matches.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject obj)
            where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                var correctlyTyped = child as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                correctlyTyped = VariablesEditor.FindVisualChild<T>(child);
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }
            }

            return null;
        }
    }
}
