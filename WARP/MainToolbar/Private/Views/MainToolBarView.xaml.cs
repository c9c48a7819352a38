/*
 * MEF-exported ribbon view that adjusts spacing inside its backstage. Once the template is
 * applied, it handles the backstage's Loaded event and the opening of the application menu. Both
 * handlers pick a Border by its position, using one lazy, recursive walk of the visual tree.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace TelriRa.AutomationPortal.MainToolbar.Private.Views
{
    [Export]
    internal partial class MainToolBarView
    {
        public MainToolBarView()
        {
            this.InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.m_Backstage.Loaded += this.m_BackStage_RenderTransformChanged;
            this.m_RibbonRoot.IsApplicationMenuOpenChanged += this.m_RibbonRoot_IsApplicationMenuOpenChanged;
        }

        private void m_BackStage_RenderTransformChanged(object sender, RoutedEventArgs e)
        {
            // Borders arrive in depth-first order, and the third one is taken; with fewer than
            // three, nothing changes.
            var childElement = this.getVisualChildren(this.m_Backstage)
                                   .OfType<Border>()
                                   .Skip(2)
                                   .FirstOrDefault();

            if (childElement != null)
            {
                // Top padding is 2 * 5 + 1 = 11, and the other sides stay zero.
                childElement.Padding = new Thickness(0, 2 * 5 + 1, 0, 0);
            }
        }

        private void m_RibbonRoot_IsApplicationMenuOpenChanged(object sender, BooleanPropertyChangedRoutedEventArgs e)
        {
            // Closing the menu leaves any earlier margin in place.
            if (!e.NewValue)
            {
                return;
            }

            var bddr = this.getVisualChildren(this.m_Backstage).OfType<Border>().FirstOrDefault();
            if (bddr != null)
            {
                // Each time the menu opens, the first Border moves up by one while the ribbon is
                // minimized and resets to zero otherwise.
                bddr.Margin = new Thickness(0,  this.m_RibbonRoot.IsMinimized ? -1 : 0, 0, 0);
            }
        }

        /// <summary>
        /// The walk is pre-order and lazy: each child comes before its descendants, and the root
        /// itself is excluded. A caller that stops early, as FirstOrDefault does, ends the
        /// recursion.
        /// </summary>
        private IEnumerable<DependencyObject> getVisualChildren(DependencyObject obj)
        {
            var childsCount = VisualTreeHelper.GetChildrenCount(obj);

            for (var i = 0; i < childsCount; i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                yield return child;

                foreach (var grandChild in this.getVisualChildren(child))
                {
                    yield return grandChild;
                }
            }
        }
    }
}
