/*
 * Describes one part of an automation solution: its id, display name and target, its properties,
 * variables and variable types, its settings UI and the solution object that owns it.
 */
using System.Collections.Generic;
using Portal.Api.Contract;
using TelriRa.Common.ComponentModel;

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    public interface ISolutionPart
    {
        string Id { get; }

        string DisplayName { get; }

        string Target { get; }

        ItemsChangeObservableCollection<SolutionProperty> Properties { get; }

        ItemsChangeObservableCollection<Variable> Variables { get; }

        List<VariableType> VariableTypes { get; }

        CustomUiInfo SettingsUI { get; }

        SolutionPortalObject ParentSolutionObject { get; }
    }
}
