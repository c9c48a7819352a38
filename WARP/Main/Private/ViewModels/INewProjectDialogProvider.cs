/*
 * Declares a factory that creates the new project dialog view model.
 */
using JetBrains.Annotations;

namespace TelriRa.AutomationPortal.Main.Private.ViewModels
{
    internal interface INewProjectDialogProvider
    {
        NewProjectDialogViewModel Provide();
    }
}
