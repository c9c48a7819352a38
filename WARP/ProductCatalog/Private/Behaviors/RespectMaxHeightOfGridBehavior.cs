/*
 * Watches a Grid's ActualHeight and MaxHeight and, when the rows exceed the room left for star
 * rows, rewrites the star weights so the grid shrinks. Both property subscriptions go through
 * DependencyPropertyDescriptor, so they must be removed on detach. Rows that are not star sized
 * are never changed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.Behaviors
{
    internal class RespectMaxHeightOfGridBehavior : Behavior<Grid>
    {
        #region Override(s) - Behavior<Grid>

        protected override void OnAttached()
        {
            base.OnAttached();
            // Descriptor subscriptions are not released with the grid, so OnDetaching must remove
            // exactly these two handlers.
            DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualHeightProperty, typeof(Grid)).AddValueChanged(AssociatedObject, OnPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(FrameworkElement.MaxHeightProperty, typeof(Grid)).AddValueChanged(AssociatedObject, OnPropertyChanged);
        }

        protected override void OnDetaching()
        {
            DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualHeightProperty, typeof(Grid)).RemoveValueChanged(AssociatedObject, OnPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(FrameworkElement.MaxHeightProperty, typeof(Grid)).RemoveValueChanged(AssociatedObject, OnPropertyChanged);
            base.OnDetaching();
        }

        #endregion

        #region Helper(s)

        private void OnPropertyChanged(object sender, EventArgs e)
        {
            var maxHeight = AssociatedObject.MaxHeight;
            var currentHeight = AssociatedObject.RowDefinitions.Sum(row => row.ActualHeight);
            var starHeights = AssociatedObject.RowDefinitions.Where(row => row.Height.IsStar).ToList();
            var starHeight = starHeights.Sum(row => row.ActualHeight);

            // From here on, maxHeight is the space left for star rows once fixed and auto rows are
            // taken out. With the default infinite MaxHeight it stays infinite, height becomes
            // negative and the method returns.
            maxHeight -= currentHeight - starHeight;

            var height = currentHeight - maxHeight;

            if (height <= 0)
            {
                return;
            }

            var relativeStarHeight = starHeights.Sum(row => row.Height.Value);
            var excessHeight = height + starHeights.Where(row => row.MinHeight > 0).Sum(row => row.MinHeight - row.ActualHeight);
            // Example: MaxHeight 300, an auto row of 100, one 1* row at 250. maxHeight = 200,
            // height = 150, multiplier = 1/200, so the row value becomes 200 - 150 = 50, giving
            // 50*.
            var multiplier = relativeStarHeight / maxHeight;

            foreach (var starRow in starHeights)
            {
                // A zero multiplier means all star weights sum to zero, and dividing by it would
                // give infinity.
                if (multiplier == 0)
                {
                    return;
                }

                var relativeRowHeight = starRow.Height;
                var newActualRowHeight = relativeRowHeight.Value / multiplier;

                // Rows with a MinHeight are capped at it. Other rows lose the whole excess, and
                // that excess includes any shortfall of the MinHeight rows.
                newActualRowHeight = (starRow.MinHeight > 0)
                    ? Math.Min(newActualRowHeight, starRow.MinHeight)
                    : newActualRowHeight - excessHeight;

                // The weight is kept at 1 or above, and the change relayouts the grid, which can
                // raise this handler again.
                starRow.Height = new GridLength(Math.Max(1, newActualRowHeight), GridUnitType.Star);
            }
        }

        #endregion
    }
}
