using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace TelriRa.BcsToolsDeviceTypePlugin.Texts
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [DebuggerNonUserCode]
    internal class PluginTexts
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PluginTexts()
        {
        }

        internal static string ActiveToolStarting
        {
            get => ResourceManager.GetString("ActiveToolStarting", resourceCulture);
        }

        internal static string BCSTools
        {
            get => ResourceManager.GetString("BCSTools", resourceCulture);
        }

        internal static string ExternalToolSettingsProfile
        {
            get => ResourceManager.GetString("ExternalToolSettingsProfile", resourceCulture);
        }

        internal static string ExternalToolValidationResultBcsToolsMissing
        {
            get => ResourceManager.GetString("ExternalToolValidationResultBcsToolsMissing", resourceCulture);
        }

        internal static string GitTfsValidationResultGitTfsProfileMissing
        {
            get => ResourceManager.GetString("GitTfsValidationResultGitTfsProfileMissing", resourceCulture);
        }

        internal static string PluginCouldNotOpenPortalExceptionIsNull
        {
            get => ResourceManager.GetString("PluginCouldNotOpenPortalExceptionIsNull", resourceCulture);
        }

        internal static string PluginProducerProducerNotSet
        {
            get => ResourceManager.GetString("PluginProducerProducerNotSet", resourceCulture);
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    var temp = new ResourceManager("BcsToolsDeviceTypePlugin.Texts.PluginTexts",
                                                   typeof(PluginTexts).Assembly);
                    resourceMan = temp;
                }

                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }
    }
}
