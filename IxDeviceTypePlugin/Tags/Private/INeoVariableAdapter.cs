/*
 * Declares, for use only inside this assembly, a conversion from Variable objects to
 * StandardVariable objects.
 */
using Portal.Api.Contract;
using System.Collections.Generic;

namespace TelriRa.IxDeviceTypePlugin.Tags.Private
{
    internal interface INeoVariableAdapter
    {
        IEnumerable<StandardVariable> GetStandardVariables(IEnumerable<Variable> variables);
    }
}
