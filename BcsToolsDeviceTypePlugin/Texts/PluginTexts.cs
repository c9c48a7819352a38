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

        internal static string BcsToolsDifferentVersion => ResourceManager.GetString("BcsToolsDifferentVersion", resourceCulture);
        internal static string BcsToolsInstallationPath => ResourceManager.GetString("BcsToolsInstallationPath", resourceCulture);
        internal static string BuildFail => ResourceManager.GetString("BuildFail", resourceCulture);
        internal static string BuildFailNoCommunicationChannel => ResourceManager.GetString("BuildFailNoCommunicationChannel", resourceCulture);
        internal static string BuildPluginTitle => ResourceManager.GetString("BuildPluginTitle", resourceCulture);
        internal static string BuildSolutionBeforeDeployment => ResourceManager.GetString("BuildSolutionBeforeDeployment", resourceCulture);
        internal static string DeployFail => ResourceManager.GetString("DeployFail", resourceCulture);
        internal static string DeployImpossibleInvalidPortAddress => ResourceManager.GetString("DeployImpossibleInvalidPortAddress", resourceCulture);
        internal static string DeployMessageSource => ResourceManager.GetString("DeployMessageSource", resourceCulture);
        internal static string DeployRecompiledNotification => ResourceManager.GetString("DeployRecompiledNotification", resourceCulture);
        internal static string DeployUnknownBuildable => ResourceManager.GetString("DeployUnknownBuildable", resourceCulture);
        internal static string GenerateWarning => ResourceManager.GetString("GenerateWarning", resourceCulture);
        internal static string Message_LoginUseOnlineChangingOfffline => ResourceManager.GetString("Message_LoginUseOnlineChangingOfffline", resourceCulture);
        internal static string Title_UseOnlineChanging => ResourceManager.GetString("Title_UseOnlineChanging", resourceCulture);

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
