/*
 * Contract for finding the libraries and variable types an object needs, and for renaming an item
 * together with its references, which returns a list of strings.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using Portal.Api.Contract;
using TelriRa.CoDeSysPlugin.Variables.Private;

namespace TelriRa.CoDeSysPlugin.Variables
{
    using _3S.CoDeSys.Core.Online;

    public interface IVariablesService
    {
        List<string> GetRequiredLibraries(string objectName);

        /// <summary>
        /// Rename a item and update all references
        /// </summary>
        List<string> RenameItemAndReferences(string oldName, string newName);

        List<VariableType> GetRequiredVariableTypes(string objectName);
    }
}
