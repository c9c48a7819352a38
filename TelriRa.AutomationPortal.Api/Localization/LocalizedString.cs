using System;
using System.Globalization;
using System.Resources;
using TelriRa.Common.Assertion;

namespace TelriRa.AutomationPortal.Api.Localization
{
    public static class LocalizedString
    {
        /// <summary>
        /// Gets the localized string of a resource for the current UI culture.
        /// </summary>
        /// <param name="resourceName">The resource name.</param>
        /// <param name="resourceType">Type of the resource.</param>
        public static string Get(string resourceName, Type resourceType)
        {
            Assert.IsNotNull(resourceName);
            Assert.IsNotNull(resourceType);

            // Create a resource manager based upon the type and get the localized string.
            var languageManager = new ResourceManager(resourceType);
            var result = languageManager.GetString(resourceName, CultureInfo.CurrentUICulture);
            // GetString returns null for a missing resource, which throws ArgumentNullException
            // here.
            Assert.IsNotNull(result);

            return result;
        }
    }
}
