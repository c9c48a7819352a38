/*
 * Builds CoDeSys variable declarations, either from portal Variable objects or from plain name,
 * type and comment strings, and exports the class through MEF. The I/O global form takes the
 * variable name from the connection name with its prefix removed, and uses the full connection
 * name as the declared type.
 */
using _3S.CoDeSys.VarDeclObject;
using TelriRa.CoDeSysPlugin.IoMapping;
using Portal.Api.Contract;
using System.ComponentModel.Composition;

namespace TelriRa.CoDeSysPlugin.Variables.Private
{
    [Export(typeof(IVarDeclarationProvider))]
    internal class VarDeclarationProvider : IVarDeclarationProvider
    {
        public IVarDeclaration Provide(Variable variable)
        {
            var varDecl = new VarDeclaration
            {
                Name = variable.Name,
                Type = variable.Type,
                Comment = variable.Comment,
                InitValue = variable.InitialValue,
            };

            if (variable.IsConstant)
            {
                // Flags is set only for constants; other declarations keep the default flags of a
                // new VarDeclaration.
                varDecl.Flags = VarDeclarationFlags.Constant;
            }
            
            return varDecl;
        }

        public IVarDeclaration Provide(string name, string type, string comment = "")
        {
            return new VarDeclaration
            {
                Name = name,
                Type = type,
                Comment = comment,
            };
        }

        public IVarDeclaration ProvideIOGlobalVariable(string connectionName)
        {
            var variableName = CoDeSysProjectConstants.GetNameWithoutPrefix(connectionName);
            return Provide(variableName, connectionName, "");
        }
    }
}
