/*
 * Contract that builds variable declarations from a Variable, from a name, type and optional
 * comment, or as an IO global variable for a connection name.
 */
using TelriRa.CoDeSysPlugin.Services;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DUTObject;
using _3S.CoDeSys.VarDeclObject;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Variables.Private
{
    public interface IVarDeclarationProvider
    {
        IVarDeclaration Provide(Variable varaible);
        IVarDeclaration Provide(string name, string type, string comment = "");
        IVarDeclaration ProvideIOGlobalVariable(string connectionName);
    }
}
