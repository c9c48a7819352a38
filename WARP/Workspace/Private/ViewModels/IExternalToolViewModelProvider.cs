/*
 * Declares a factory that wraps an external tool in a view model, given an asynchronous build
 * command taking a type array.
 */
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using System;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    internal interface IExternalToolViewModelProvider
    {
        IExternalToolViewModel Provide(IExternalTool externalTool, IAsyncCommand<Type[]> build);
    }
}
