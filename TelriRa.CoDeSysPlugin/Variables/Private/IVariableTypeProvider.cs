/*
 * Contract that turns a signature and variable pair into a VariableType.
 */
using System;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.LanguageModel;

using Portal.Api.Contract;
namespace TelriRa.CoDeSysPlugin.Variables.Private
{
    public interface IVariableTypeProvider
    {
        VariableType Provide(Tuple<ISignature, IVariable> variable);
    }
}
