/*
 * Exposes variables as a list that callers can change.
 */
using System.Collections.Generic;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Api.Data
{
    public interface IHasVariables
    {
        List<Variable> Variables { get; }
    }
}
