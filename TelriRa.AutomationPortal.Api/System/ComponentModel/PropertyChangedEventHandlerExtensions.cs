using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace System.ComponentModel
{
    public static class PropertyChangedEventHandlerExtensions
    {
        /// <summary>
        ///     Raises the property changed event for the calling member.
        /// </summary>
        public static void Fire(this PropertyChangedEventHandler handler, object sender, [CallerMemberName] string propertyName = "")
        {
            // A null handler means there are no subscribers, so nothing is raised.
            // CallerMemberName supplies the calling property's name.
            handler?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Raises the property changed event for the property provided in a lambda expression.
        /// </summary>
        public static void Fire<T>(this PropertyChangedEventHandler handler, object sender, Expression<Func<T>> property)
        {
            // The lambda must be a plain member access such as () => Name, or GetName throws.
            handler?.Invoke(sender, new PropertyChangedEventArgs(property.GetName()));
        }
    }
}
