/*
 * Declares a provider that says whether it supports a model and provides a designer item view
 * model for it.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Workspace.Models;

namespace TelriRa.AutomationPortal.Api.Workspace.ViewModels
{
    public interface IWorkSpaceDesignerItemViewModelImplementationProvider
    {
        bool SupportsModel(ModelBase model);
        IWorkSpaceDesignerItemViewModel Provide(ModelBase model);
    }
}
