/*
 * Shows a display name looked up in a resource type for the current UI culture instead of the raw
 * resource name given to the base attribute.
 */
using System;
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.Localization;

namespace TelriRa.AutomationPortal.Api.PropertyGrid.Attributes
{
    /// <summary>
    ///     Attribute used to specify a localized property name.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class DisplayNameResourceAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Resolves the lookup once, on first read, so building the attribute does no resource
        /// work.
        /// </summary>
        private readonly Lazy<string> m_LocalizedString;

        public DisplayNameResourceAttribute(string resourceName, Type resourceType) : base(resourceName)
        {
            // A missing resource makes the first read throw, not the constructor.
            m_LocalizedString = new Lazy<string>(() => LocalizedString.Get(resourceName, resourceType));
        }

        /// <summary>
        /// Overriden DisplayName getter method.
        /// </summary>
        public override string DisplayName 
        {
            // The culture at first read decides the result for the attribute's lifetime.
            get { return m_LocalizedString.Value; }
        }
    }

}
