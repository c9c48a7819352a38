using System.Collections.Generic;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Variables
{
   /// <summary>
   /// Members with a rootName argument address a specific list, while the shorter AddGlobalVariable
   /// overloads take none.
   /// </summary>
   public interface IGlobalVariableService
    {
        /// <summary>
        /// Both the list's root name and the variable name are required, so the variable name alone
        /// does not pick the entry.
        /// </summary>
        void RemoveGlobalVariable(string rootName, string variableName);

        /// <summary>
        /// Add variable to global variable list.
        /// </summary>
        void AddGlobalVariable(string name);

        /// <summary>
        /// Addd variable to global variable list.
        /// </summary>
        void AddGlobalVariable(string name, string type);

        /// <summary>
        /// Addd variable to global variable list.
        /// </summary>
        void AddGlobalVariable(string rootName, string name, string type, string comment = "");

        /// <summary>
        /// Update existing variable definition of global variable list.
        /// </summary>
        void UpdateGlobalVariable(string rootName, Variable variable, bool createIfAbsent = false);

        /// <summary>
        /// Add given variables and complete type declarations in the global variable list.
        /// </summary>
        void DeclareInGvl(List<Variable> variables);

        /// <summary>
        /// Retrieve declared variables from the specified global variable list.
        /// </summary>
        List<Variable> GetGvlDeclarations(string objectName);

        /// <summary>
        /// Add variables to the symbol configuration.
        /// </summary>
        void AddVariablesToSymbolConfiguration(string pouName, string[] variableNames);
    }
}
