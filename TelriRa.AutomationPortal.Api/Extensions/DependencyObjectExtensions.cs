using System;
using System.Windows;
using System.Windows.Media;

namespace TelriRa.AutomationPortal.Api.Extensions
{
    static class DependencyObjectExtensions
    {
        /// <summary>
        /// Gets the parent object in the element.
        /// </summary>
        /// <param name="child">The child element.</param>
        /// <returns>The parent or null if the parent is not found.</returns>
        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }

            // Try find the parent in the FrameworkContentElement
            DependencyObject parentObject = child.GetParent((FrameworkContentElement element) => element.Parent);
            // The logical parent is tried first. A FrameworkContentElement is also a
            // ContentElement, so a null Parent falls through to ContentOperations.GetParent.
            if (parentObject != null)
            {
                return parentObject;
            }

            // Find the parent in the ContentElement
            parentObject = child.GetParent((ContentElement element) => ContentOperations.GetParent(element));
            if (parentObject != null)
            {
                return parentObject;
            }

            // Find the parent in the FrameworkElement
            parentObject = child.GetParent((FrameworkElement element) => element.Parent);
            if (parentObject != null)
            {
                return parentObject;
            }

            // No parent found in any element so use the visual tree helper.
            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Returns null when the element is not a T, so the caller moves on to the next element
        /// kind.
        /// </summary>
        private static DependencyObject GetParent<T>(this DependencyObject element, Func<T, DependencyObject> getParent) where T : DependencyObject
        {
            if (!(element is T typedElement))
            {
                return null;
            }

            return getParent(typedElement);
        }

        /// <summary>
        /// Tries to find the parent with recursion.
        /// </summary>
        /// <typeparam name="T">Type of the parent.</typeparam>
        /// <param name="child">The child element to start seraching from.</param>
        /// <returns>Found parent or null.</returns>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            // Walks up one parent at a time, and the starting element itself is never tested.
            // Returns null at the top of the tree if no ancestor is a T.
            while (true)
            {
                DependencyObject parentObject = child.GetParentObject();

                if (parentObject == null)
                {
                    return null;
                }

                if (parentObject is T parent)
                {
                    return parent;
                }

                child = parentObject;
            }
        }
    }
}
