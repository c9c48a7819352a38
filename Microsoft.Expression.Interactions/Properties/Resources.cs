// The project's own resources of Microsoft.Expression.Interactions (designer-style accessors of Resources.resx).
using System.Globalization;
using System.Resources;

namespace Microsoft.Expression.Interactivity.Properties
{
    internal static class Resources
    {
        private static ResourceManager s_ResourceManager;

        /// <summary>
        /// Created on first use. The base name must match the embedded resource's manifest name, or
        /// every lookup throws MissingManifestResourceException.
        /// </summary>
        internal static ResourceManager ResourceManager =>
            s_ResourceManager ?? (s_ResourceManager = new ResourceManager("Microsoft.Expression.Interactivity.Properties.Resources", typeof(Resources).Assembly));

        /// <summary>Format: {0} the state name, {1} the target's type.</summary>
        internal static string ElementStateValueChanged_StateNameNotFoundTargetFormat =>
            ResourceManager.GetString(nameof(ElementStateValueChanged_StateNameNotFoundTargetFormat), CultureInfo.CurrentUICulture);
    }
}
