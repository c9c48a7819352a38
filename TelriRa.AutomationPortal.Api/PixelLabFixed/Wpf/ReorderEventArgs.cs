/*
 * Event data for a reorder request, always raised as ReorderListBox.ReorderRequestedEvent,
 * carrying the container of the item being moved and the container it should go to. Both are fixed
 * at construction because the setters are private.
 */
using PixelLab.Contracts;
using System;
using System.Windows;

namespace PixelLabFixed.Wpf
{
    public class ReorderEventArgs : RoutedEventArgs
    {
        private DependencyObject itemContainer;
        private DependencyObject toContainer;

        public ReorderEventArgs(DependencyObject itemContainer, DependencyObject toContainer)
            : base(ReorderListBox.ReorderRequestedEvent)
        {
            // Both containers are required, so handlers can read ItemContainer and ToContainer
            // without null checks.
            Contract.Requires<ArgumentNullException>(itemContainer != null);
            Contract.Requires<ArgumentNullException>(toContainer != null);

            ItemContainer = itemContainer;
            ToContainer = toContainer;
        }

        public DependencyObject ItemContainer
        {
            get
            {
                return (this.itemContainer);
            }
            private set
            {
                this.itemContainer = value;
            }
        }


        public DependencyObject ToContainer
        {
            get
            {
                return (this.toContainer);
            }
            private set
            {
                this.toContainer = value;
            }
        }

        /// <summary>
        /// Yields the base routed event text followed by both containers, each written with its own
        /// ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "{0}: ItemContainer: {1}, ToContainer: {2}",
                base.ToString(),
                this.ItemContainer,
                this.ToContainer);
        }

    }
}
