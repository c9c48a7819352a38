/*
 * List box that hands drag reordering to its items source, which must implement IReordable, and
 * clears its selection when the selected portal object leaves the workspace selection. It
 * subscribes to the workspace selection service in the constructor, so the service locator must be
 * able to supply that service at construction.
 */
using System;
using System.Linq;
using System.Windows;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Selection;
using Microsoft.Practices.ServiceLocation;
using PixelLabFixed.Wpf;

namespace TelriRa.AutomationPortal.Api.Controls
{
    public class ReorderListBox : PixelLabFixed.Wpf.ReorderListBox
    {
        public static readonly DependencyProperty CanDragDependencyProperty =
            DependencyProperty.RegisterAttached(
                "CanDrag", typeof(bool), typeof(ReorderListBox), new FrameworkPropertyMetadata(false));


        public ReorderListBox()
        {
            ReorderRequested += OnReorderedRequested;
            ServiceLocator.Current.GetInstance<IWorkSpaceSelectionService>().SelectionChanged += SelectedItemRemoved;
        }

        public bool CanDrag
        {
            get => (bool) GetValue(CanDragDependencyProperty);
            set => SetValue(CanDragDependencyProperty, value);
        }

        private void OnReorderedRequested(object sender, ReorderEventArgs args)
        {
            // Both containers are mapped back to their data items, since IReordable works on
            // items, not on visual containers.
            var lb = (ReorderListBox) args.OriginalSource;

            var movedObject = lb.ItemContainerGenerator.ItemFromContainer(args.ItemContainer);
            var toObject = lb.ItemContainerGenerator.ItemFromContainer(args.ToContainer);

            var reordableAware = ItemsSource as IReordable;
            // Reordering over a source without IReordable throws instead of being ignored.
            if (reordableAware == null) throw new ArgumentException("Icompliant must provice a IReordable");

            reordableAware.Reorder(movedObject, toObject);
        }

        private void SelectedItemRemoved(object sender, EventArgs e)
        {
            // The selection is kept when nothing is selected or some workspace selection shares
            // its Id; the cast requires the selected item to be an IPortalObject.
            if (SelectedItem == null ||
                !((IWorkSpaceSelectionService) sender).Selections.All(d => d.Id != ((IPortalObject) SelectedItem).Id))
                return;

            SelectedItem = null;
        }
    }
}
