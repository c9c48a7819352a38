/*
 * Adds an IsComposed attached property: when it becomes true on an element, the IPartComposer
 * found through the service locator composes that element.
 */
using System.Windows;
using TelriRa.Common.Composition;
using MEFedMVVM.Common;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.Common.Behaviors
{
    public static class PartComposerBehavior
    {
        public static readonly DependencyProperty IsComposedProperty =
            DependencyProperty.RegisterAttached("IsComposed", typeof (bool), typeof (PartComposerBehavior),
                new PropertyMetadata(OnIsComposedChanged));

        public static bool GetIsComposed(DependencyObject target)
        {
            return (bool)target.GetValue(IsComposedProperty);
        }

        public static void SetIsComposed(DependencyObject target, bool value)
        {
            target.SetValue(IsComposedProperty, value);
        }

        static void OnIsComposedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Nothing is composed in design mode, and setting the value back to false undoes
            // nothing.
            if (Designer.IsInDesignMode)
                return;

            if (!(bool)e.NewValue)
                return;

            // This runs once per change to true; setting true again while it is already true
            // raises no change, so no second compose happens.
            ServiceLocator.Current.GetInstance<IPartComposer>().Compose(d);
        }
    }
}
