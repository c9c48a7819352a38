using System;
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.Localization;

namespace TelriRa.AutomationPortal.Api.PropertyGrid.Attributes
{
    /// <summary>
    /// Attribute used to specify a localized category shown in the property editors.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class CategoryResourceAttribute : CategoryAttribute
    {
        private readonly Lazy<string> m_LocalizedString;

        /// <summary>
        /// The resource name also goes to the base class as the raw category text.
        /// </summary>
        public CategoryResourceAttribute(string resourceName, Type resourceType) : base(resourceName)
        {
            // The lookup is deferred until first use and then cached, so the UI culture at that
            // moment fixes the text.
            m_LocalizedString = new Lazy<string>(()=>LocalizedString.Get(resourceName, resourceType));
        }

        /// <summary>
        /// Overridden get method for the category attribute.
        /// </summary>
        /// <param name="value">The value to get (ignored).</param>
        /// <returns>The localized property description.</returns>
        protected override string GetLocalizedString(string value)
        {
            // The argument is ignored. A missing resource throws here on first use.
            return m_LocalizedString.Value;
        }
    }
}
