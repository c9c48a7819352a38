using System;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.IEC.Macro;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.LanguageModel.Fb;
using _3S.CoDeSys.Core.LanguageModel.Prg;

using Portal.Api.Contract;
namespace TelriRa.CoDeSysPlugin.Variables.Private
{
    public interface IVariableTypeProvider
    {
        VariableType Provide(Tuple<ISignature, IVariable> variable);
    }
}
