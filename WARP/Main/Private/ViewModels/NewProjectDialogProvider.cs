/*
 * Builds the view model for the new-project dialog on request, passing it the folder browser and
 * directory services that MEF injects into this provider. Each call creates a new instance.
 */
using System.ComponentModel.Composition;

using Cinch;

using TelriRa.AutomationPortal.Main.Private.ViewModels;
using TelriRa.CommonSystemServices.IO;

namespace TelriRa.AutomationPortal.Main.Private.ViewModels
{
    [Export(typeof(INewProjectDialogProvider))]
    internal class NewProjectDialogProvider : INewProjectDialogProvider
    {
        private readonly IFolderBrowserService mFolderBrowserService;
        private readonly IDirectoryService mDirectoryService;

        [ImportingConstructor]
        public NewProjectDialogProvider(IFolderBrowserService folderBrowserService,
                                        IDirectoryService directoryService)
        {
            mFolderBrowserService = folderBrowserService;
            mDirectoryService = directoryService;
        }

        /// <summary>
        /// Explicit interface implementation, so Provide is reachable only through
        /// INewProjectDialogProvider. Because each call builds a new view model, the name, path and
        /// validation state from an earlier dialog do not carry over.
        /// </summary>
        NewProjectDialogViewModel INewProjectDialogProvider.Provide()
        {
            return new NewProjectDialogViewModel(mFolderBrowserService, mDirectoryService);
        }
    }
}
