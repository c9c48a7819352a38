/*
 * Keeps the messages data grid scrolled to its newest row. Once initialization ends, the view
 * subscribes to the view model's message collection. Each change is moved onto the UI thread, and
 * then the grid's inner ScrollViewer is scrolled to the end.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TelriRa.AutomationPortal.Messages.Private.ViewModels;

namespace TelriRa.AutomationPortal.Messages.Views
{
    /// <summary>
    /// Interaction logic for MessagesView.xaml
    /// </summary>
    public partial class MessagesView : UserControl
    {
        #region Construction

        public MessagesView() : base() 
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        public override void EndInit()
        {
            base.EndInit();
            // The DataContext must already be a MessagesViewModel when EndInit runs. If it is not,
            // no handler is attached and the grid never auto-scrolls.
            var vm = this.DataContext as MessagesViewModel;
            if (vm is null)
                return;
            vm.AllMessages.CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The collection may change on a worker thread. BeginInvoke queues this same handler
            // on the UI thread, so the visual-tree code below only ever runs with dispatcher
            // access.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() => OnCollectionChanged(sender, e)));
                return;
            }

            if (this.m_DataGrid.Items.Count > 0)
            {
                // Before its template is applied the grid has no visual children. The lookup
                // expects a Decorator as the first child holding a ScrollViewer, and any other
                // shape simply skips scrolling.
                if (VisualTreeHelper.GetChildrenCount(this.m_DataGrid) == 0)
                    return;

                var decorator = VisualTreeHelper.GetChild(this.m_DataGrid, 0) as Decorator;
                if (decorator is null)
                    return;

                var scrollViewer = decorator.Child as ScrollViewer;
                if (scrollViewer is null)
                    return;

                scrollViewer.ScrollToEnd();
            }
        }
        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the routed request handled keeps it from reaching an enclosing ScrollViewer,
            // which would otherwise scroll to bring the element into view.
            e.Handled = true;
        }
        #endregion
    }
}
