/*
 * Window code-behind that copies the selections of two list views into BfiParametersViewModel. The
 * attribute registers it for popups under the key "BfiParametersViewModel". Each handler casts the
 * list items to Property, so both lists must hold only Property items.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.PropertyGrid.Private.ViewModels;
using Cinch;

namespace TelriRa.AutomationPortal.PropertyGrid.Views
{
    
        /// <summary>
        /// Interaction logic for BfiParametersView.xaml
        /// </summary>
        [PopupNameToViewLookupKeyMetadata("BfiParametersViewModel", typeof(BfiParametersView))]
        public partial class BfiParametersView : Window
        {
            #region Constructors
            public BfiParametersView()
            {
                InitializeComponent();
            }

            #region Event handlers

            /// <summary>
            /// Cast is deferred, so the view model receives a query over the list's SelectedItems,
            /// not a separate array.
            /// </summary>
            private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                // Without a view model there is nowhere to store the selection, so the event is
                // ignored.
                if (DataContext == null)
                {
                    return;
                }

                ((BfiParametersViewModel)DataContext).SelectedItems = m_ListView.SelectedItems.Cast<Property>();
            }

            /// <summary>
            /// This mirrors the first handler, but it covers the list of added properties and fills
            /// SelectedAddedItems.
            /// </summary>
            private void M_AddedPropertiesListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                if (DataContext == null)
                {
                    return;
                }
                
                ((BfiParametersViewModel)DataContext).SelectedAddedItems = m_AddedPropertiesListView.SelectedItems.Cast<Property>();
            }

            #endregion
            #endregion
        }
}
