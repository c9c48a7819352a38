using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TelriRa.Common.Triggers
{
    /// <summary>
    /// Plays a storyboard on an element found by name in the main window when the trigger's value
    /// turns true.
    /// </summary>
    public class AnimateElementAction : TriggerAction<FrameworkElement>
    {
        private FrameworkElement targetElement;

        public static readonly DependencyProperty ElementNameProperty = DependencyProperty.Register("ElementName", typeof(string), typeof(AnimateElementAction), new PropertyMetadata(null));
        public static readonly DependencyProperty StoryboardProperty = DependencyProperty.Register("Storyboard", typeof(Storyboard), typeof(AnimateElementAction), new PropertyMetadata(null));

        public string ElementName
        {
            get { return (string)GetValue(ElementNameProperty); }
            set { SetValue(ElementNameProperty, value); }
        }

        public Storyboard Storyboard
        {
            get { return (Storyboard)GetValue(StoryboardProperty); }
            set { SetValue(StoryboardProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            // Expects DependencyPropertyChangedEventArgs with a bool new value; any other
            // parameter throws here.
            var e = (DependencyPropertyChangedEventArgs)parameter;
            if (!(bool)e.NewValue)
            {
                return;
            }

            // Keep the search of target element in Invoke method to make sure it happens after the normal elements has been created
            if (this.targetElement == null)
            {
                // Traverse the visual tree to find the element to animate by name
                this.targetElement = FindChild<FrameworkElement>(System.Windows.Application.Current.MainWindow, this.ElementName);
            }

            // Also covers a missing main window or name; the search is tried again on the next
            // invoke.
            if (this.targetElement == null)
            {
                return;
            }

            // Any other transform is replaced, so the storyboard must animate a
            // TranslateTransform; the new one starts the element 40 units to the left.
            if (this.targetElement.RenderTransform == null || this.targetElement.RenderTransform.GetType() != typeof(TranslateTransform))
            {
                // Make sure FrameworkElement has a render transform so we can apply animations to it
                this.targetElement.RenderTransform = new TranslateTransform { X = -40.0 };
            }
            this.Storyboard.Begin(this.targetElement);
        }

        /// <summary>
        /// Depth-first search of the visual tree; returns the first FrameworkElement whose Name
        /// matches.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent, string childName)
           where T : DependencyObject
        {
            // Confirm parent is valid.
            if (parent == null)
            {
                return null;
            }

            var numberOfChildren = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < numberOfChildren; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // If the child has the requested name, return it
                if (
                    child is FrameworkElement frameworkElement &&
                    frameworkElement.Name == childName)
                {
                    // The cast throws when the element with that name is not a T.
                    return (T)child;
                }

                // recursively drill down the tree
                var foundChild = FindChild<T>(child, childName);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }

            // child element not found.
            return null;
        }
    }
}
