namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels
{
    using MEFedMVVM.ViewModelLocator;
    using Microsoft.Practices.Prism.Commands;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Represents a view model for the CreateFolderView.
    /// </summary>
    [ExportViewModel(ExportName)]
    [Export]
    class CreateFolderViewModel : TelriRa.Common.Mvvm.ViewModelBase
    {
        #region Constants

        /// <summary>
        /// The name that should be used when the ExportViewModel attribute is used on a ViewModel.
        /// </summary>
        public const string ExportName = "CreateFolderViewModel";

        #endregion

        #region Members

        /// <summary>
        /// The command that is used to confirm a new folder.
        /// </summary>
        private readonly ICommand commitCommand;
  
        #endregion

        #region Constructor

        /// <summary>
        /// Constructs the view model.
        /// </summary>
        public CreateFolderViewModel()
        {
            // The window comes in as the command parameter, so the view must pass its own window.
            // Commit expects that parameter to be non-null.
            this.commitCommand = new DelegateCommand<Window>(this.Commit);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the command that should be executed when the user wants to confirm the changes he/she made.
        /// </summary>
        public ICommand CommitCommand
        {
            get
            {
                return this.commitCommand;
            }
        }

        /// <summary>
        /// Gets or sets the name of the folder to be created.
        /// </summary>
        public string FolderName
        {
            get
            {
                return this.GetValue<string>();
            }
            set
            {
                this.SetValue(value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The method that handles the confirm command.
        /// </summary>
        /// <param name="window">The window passed to the command.</param>
        private void Commit(Window window)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return true. FolderName
            // is not checked first, so an empty or null name is confirmed as well.
            window.DialogResult = true;
        }

        #endregion
    }
}
