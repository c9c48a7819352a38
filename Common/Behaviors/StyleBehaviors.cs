/*
 * Lets a Style setter supply lists of Interactivity behaviors and triggers through two attached
 * properties. When either property changes on an element, the items of the old list are removed
 * from the element's Interaction collection and clones of the new list's items are added. Each
 * element that uses the same style therefore gets its own instances.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

namespace TelriRa.Common.Behaviors
{
    /// <summary>
    /// Holds the prototype behaviors that OnBehaviorsChanged clones onto each element.
    /// </summary>
    public class StyleBehaviors : List<Behavior>
    {
    }

    public static class StyleInteractivity
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "Behaviors",
            typeof (StyleBehaviors), typeof (StyleInteractivity),
            new UIPropertyMetadata(null, OnBehaviorsChanged));

        public static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "Triggers",
            typeof (StyleTriggers), typeof (StyleInteractivity),
            new UIPropertyMetadata(null, OnTriggersChanged));

        public static StyleBehaviors GetBehaviors(DependencyObject target)
        {
            return (StyleBehaviors) target.GetValue(BehaviorsProperty);
        }

        public static void SetBehaviors(DependencyObject target, StyleBehaviors value)
        {
            target.SetValue(BehaviorsProperty, value);
        }

        private static void OnBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behaviors = Interaction.GetBehaviors(d);

            if (e.OldValue != null)
            {
                foreach (var behavior in (StyleBehaviors) e.OldValue)
                    behaviors.Remove(behavior);
            }

            if (e.NewValue != null)
            {
                foreach (var behavior in (StyleBehaviors) e.NewValue)
                    behaviors.Add((Behavior) behavior.Clone());
            }
        }

        public static StyleTriggers GetTriggers(DependencyObject target)
        {
            return (StyleTriggers) target.GetValue(TriggersProperty);
        }

        public static void SetTriggers(DependencyObject target, StyleTriggers value)
        {
            target.SetValue(TriggersProperty, value);
        }

        private static void OnTriggersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var triggers = Interaction.GetTriggers(d);

            if (e.OldValue != null)
            {
                foreach (var trigger in (StyleTriggers) e.OldValue)
                    triggers.Remove(trigger);
            }

            if (e.NewValue != null)
            {
                foreach (var trigger in (StyleTriggers) e.NewValue)
                    triggers.Add((System.Windows.Interactivity.TriggerBase) trigger.Clone());
            }
        }
    }
}
