using System;
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.Localization;

namespace TelriRa.AutomationPortal.Api.PropertyGrid.Attributes
{
    /// <summary>
    ///     Attribute used to specify a localized property description.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class DescriptionResourceAttribute : DescriptionAttribute
    {
        private readonly Lazy<string> m_LocalizedString;

        /// <summary>
        /// The resource name also goes to the base class as the raw description.
        /// </summary>
        public DescriptionResourceAttribute(string resourceName, Type resourceType) : base(resourceName)
        {
            // The lookup runs on the first read and is cached, so later culture changes have no
            // effect.
            m_LocalizedString = new Lazy<string>(() => LocalizedString.Get(resourceName, resourceType));
        }

        /// <summary>
        /// Overridden get method for the description attribute.
        /// </summary>
        public override string Description
        {
            get { return m_LocalizedString.Value; }
        }
    }
}
