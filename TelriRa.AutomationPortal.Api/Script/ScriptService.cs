/*
 * Builds a fresh script runner for a given context from every imported script-object provider.
 * Each call asks every provider for an object, gives the object the context, and registers it with
 * the new runner under the object's Name. The runner returned is independent of any earlier one.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.Common.Messages;

namespace TelriRa.AutomationPortal.Api.Script
{
    [Export(typeof(IScriptService))]
    public class ScriptService : IScriptService
    {
        #region Construction

        [ImportingConstructor]
        public ScriptService([ImportMany]IEnumerable<IScriptObjectProvider> scriptObjectProviders, ILoggerFacade loggerFacade, IMessageService messageService)
        {
            this.m_scriptObjectProviders = scriptObjectProviders;
            this.m_logger = loggerFacade;
            this.m_messageService = messageService;
        }

        #endregion Construction

        #region Public Methods

        public IScriptRunner GetScriptRunner(object scriptContext)
        {
            var scriptRunner = new ScriptRunner(this.m_logger, this.m_messageService);
            // Provide is called anew on each request, and every object it returns has its context
            // set before registration.
            foreach (var scriptObject in this.m_scriptObjectProviders.Select(scriptObjectProvider => scriptObjectProvider.Provide()))
            {
                scriptObject.ScriptContext = scriptContext;
                // Objects sharing a Name overwrite each other in the runner, so the last provider
                // enumerated wins.
                scriptRunner.AddScriptProperty(scriptObject.Name, scriptObject);
            }
            return scriptRunner;
        }

        #endregion Public Methods

        #region Private Members

        private readonly IEnumerable<IScriptObjectProvider> m_scriptObjectProviders;

        private readonly ILoggerFacade m_logger;
        private readonly IMessageService m_messageService;

        #endregion Private Members
    }
}
