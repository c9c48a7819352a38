/*
 * Collects, from every global variable list signature in the active application's compile context,
 * each variable whose original type's text equals the object's name ignoring case, paired with the
 * signature that declares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;

namespace TelriRa.CoDeSysPlugin.Variables
{
    internal partial class VariablesService
    {
        /// <summary>
        /// Finds the global variables that are instances of <paramref name="metaObject"/>.
        /// </summary>
        private IEnumerable<Tuple<ISignature, IVariable>> FindRequiredGvlDeclarations(IMetaObjectStub metaObject)
        {
            var compileContext = SystemInstances.LanguageModelMgr.GetCompileContext(SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication);
            // The compile context is fetched when the method is called, but the filtering is
            // deferred and runs again on each enumeration of the result.
            return compileContext.GVLSignatures.SelectMany(signature => signature.All
                .Where(x => string.Equals(x.OriginalType?.ToString(), metaObject.Name, StringComparison.OrdinalIgnoreCase))
                .Select(x => Tuple.Create(signature, x)));
        }
    }
}
