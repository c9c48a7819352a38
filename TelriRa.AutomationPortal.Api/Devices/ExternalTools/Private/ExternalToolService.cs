/*
 * Attaches external tools to a portal object's device and is exported for composition as the
 * external tool service. Custom tool descriptions on the device take priority: when any exist, the
 * custom provider turns each one into a tool and the type-keyed providers are skipped. Otherwise
 * the provider registered for the device's runtime type adds the tools itself, and a missing
 * provider only leads to a logged warning.
 */
using TelriRa.AutomationPortal.Api.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.CommonSystemServices.Assertion;
using Microsoft.Practices.Prism.Logging;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools.Private
{
    [Export(typeof(IExternalToolService))]
    internal class ExternalToolService : IExternalToolService
    {
        private readonly ILoggerFacade loggerFacade;

        /// <summary>
        ///     The type based providers
        /// </summary>
        private readonly TypeBasedProviders<IExternalToolProvider> providers;

        /// <summary>
        ///     The providers to use if no other provider is found
        /// </summary>
        private readonly ICustomExternalToolProvider customExternalToolProvider;

        [ImportingConstructor]
        public ExternalToolService([ImportMany] IEnumerable<IExternalToolProvider> providers,
                                   ICustomExternalToolProvider customExternalToolProvider, ILoggerFacade loggerFacade)
        {
            this.customExternalToolProvider = customExternalToolProvider;
            this.loggerFacade = loggerFacade;
        // Indexes the imported providers by each provider's SupportedType, so that a device type
        // can later be used to look one up.
        this.providers = new TypeBasedProviders<IExternalToolProvider>(providers, provider => provider.SupportedType);
        }

        /// <summary>
        ///     Adds the associated external tools for the view model
        /// </summary>
        /// <param name="portalObject">The portal object</param>
        /// <param name="args">Optional arguments for when an external tool is created</param>
        public void AddExternalTools(IPortalObject portalObject, IExternalToolArgs args = null)
        {
            Assert.IsNotNull(portalObject, "The node must not be null");
            var device = portalObject.Device;
            if (device.CustomExternalToolDescriptions.Any())
            {
                foreach (var customExternalToolDescription in device.CustomExternalToolDescriptions)
                {
                    var externalTool = customExternalToolProvider.Provide(customExternalToolDescription);
                    // Tools are appended to the device's existing collection and nothing clears it
                    // first, so calling this twice for the same device adds each custom tool
                    // again.
                    device.ExternalTools.Add(externalTool);
                }

                return;
            }

            // The lookup goes by the device's runtime type rather than its declared type, and its
            // result may be null, which the branch below handles.
            var provider = providers.Provide(portalObject.Device.GetType(), false);
            if (provider != null)
            {
                provider.AddExternalTools(portalObject, args);
            }
            else
            {
                loggerFacade.Log("Could not find external tool for" + portalObject.Device.GetType(),
                                 Category.Warn, Priority.Medium);
            }
        }
    }
}
