/*
 * Declares registration of struct variable types, the list of those types, and creation of a
 * variable from a type, a name and a solution property reference name.
 */
using System.Collections.Generic;
using Portal.Api.Contract;
using StructVariableType = Portal.Api.Contract.StructVariableType;

namespace TelriRa.AutomationPortal.Api.Variables
{
    public interface IVariableService
    {
        void RegisterStructVariableType(StructVariableType variableType);
        List<StructVariableType> StructVariableTypes { get; }
        Variable CreateVariable(IVariableType variableType, string variableName, string solutionPropertyReferenceName);
    }
}
