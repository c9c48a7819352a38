/*
 * Backs a new-project dialog that holds a project name and folder path and validates both through
 * rules registered on the base class. Path starts at a folder under the user's Personal folder,
 * and the browse command lets the user replace it.
 */
using System;
using System.IO;
using System.Windows.Input;

using Cinch;
using Microsoft.Practices.Prism.Commands;

using TelriRa.AutomationPortal.Main.Private.ViewModels.Rules;
using TelriRa.Common.Mvvm;
using TelriRa.CommonSystemServices.Assertion;
using TelriRa.CommonSystemServices.IO;
using TelriRa.Brand;

namespace TelriRa.AutomationPortal.Main.Private.ViewModels
{
    internal class NewProjectDialogViewModel : DialogViewModelBase
    {
        private readonly IFolderBrowserService mFolderBrowserService;
        private readonly DelegateCommand mBrowseCommand;

        public NewProjectDialogViewModel(IFolderBrowserService folderBrowserService, IDirectoryService directoryService)
        {
            Assert.IsNotNull(folderBrowserService, nameof(folderBrowserService));
            Assert.IsNotNull(directoryService, nameof(directoryService));

            mFolderBrowserService = folderBrowserService;
            mBrowseCommand = new DelegateCommand(OnBrowse);
            Path = DefaultProjectPath;

            AddRule(new NoSpecialCharacterRule(() => Name));
            AddRule(new ProjectNameLengthRule(() => Name));
            // The same invalid-character rule type is added twice, once reading Name and once
            // reading Path, so both values are checked.
            AddRule(new ProjectPathCanNotContainInvalidCharactersRule(() => Name));
            AddRule(new ProjectPathCanNotContainInvalidCharactersRule(() => Path));
            AddRule(new UniqueProjectNameRule(directoryService));
        }

        public ICommand BrowseCommand => mBrowseCommand;

        public string Name
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string Path
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        private static string DefaultProjectPath =>
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ApplicationBrandTexts.DefaultProjectPath);


        private void OnBrowse()
        {
            // Seeds the browser with the current path before it opens.
            mFolderBrowserService.SelectedPath = Path;

            // ShowDialog returns a nullable bool, so false and null are both treated as cancelled.
            bool? result = mFolderBrowserService.ShowDialog(null);

            if (result == true)
            {
                // Path changes only on a confirmed selection; otherwise it keeps its previous
                // value.
                Path = mFolderBrowserService.SelectedPath;
            }
        }
    }
}
