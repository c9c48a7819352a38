/*
 * Backs the dialog shown when an imported variable clashes with an existing one, holding the
 * existing and incoming variables side by side together with the user's chosen resolution. A
 * caller fills it through Init and reads SelectedAction after the dialog closes. Overwrite, Skip
 * and Rename set SelectedAction and close with a true result, while Cancel closes with false.
 * Before closing, Rename checks NewName against the variables of the context passed to Init and,
 * on a clash, offers a generated unique name through a yes/no message box.
 */
namespace TelriRa.AutomationPortal.Variables.ViewModels
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;
    using TelriRa.AutomationPortal.Variables.Interfaces;
    using Cinch;
    using Microsoft.Practices.Prism.Commands;
    using Properties;

    internal class ImportVariableConflictDialogViewModel : ViewModelBase
    {
        private readonly IMessageBoxService m_MessageBoxService;
        /// <summary>
        /// Each view source wraps a one-item collection so the dialog can bind the existing and the
        /// incoming variable through an ICollectionView.
        /// </summary>
        private readonly CollectionViewSource m_ExistingVariablesCollectionViewSource;
        private readonly CollectionViewSource m_NewVariablesCollectionViewSource;
        private IVariableContext m_VariableContext;
        private string m_NewName;
        private bool m_ApplyToAll;

        public ImportVariableConflictDialogViewModel(IMessageBoxService messageBoxService)
        {
            this.m_VariableContext = null;

            this.Conflicts = new ObservableCollection<VariableViewModel>();
            this.Revisions = new ObservableCollection<VariableViewModel>();
            this.m_MessageBoxService = messageBoxService;
            this.ChangeNameCommand = new DelegateCommand(this.ChangeNameExecute, this.ChangeNameCanExecute);
            this.m_NewVariablesCollectionViewSource = new CollectionViewSource
            {
                Source = this.Revisions,
            };

            this.m_ExistingVariablesCollectionViewSource = new CollectionViewSource
            {
                Source = this.Conflicts,
            };

            this.OverwiteCommand = new DelegateCommand(this.OverwriteExecute);
            this.SkipCommand = new DelegateCommand(this.SkipExecute);
            this.CancelCommand = new DelegateCommand(this.CancelExecute);
        }

        /// <summary>
        /// Gets the overwrite command.
        /// </summary>
        /// <value>The overwrite command.</value>
        public DelegateCommand OverwiteCommand { get; private set; }

        /// <summary>
        /// Gets the Skip command.
        /// </summary>
        /// <value>The skip command.</value>
        public DelegateCommand SkipCommand { get; private set; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public DelegateCommand CancelCommand { get; private set; }

        public ICollectionView ExistingVariablesView => this.m_ExistingVariablesCollectionViewSource.View;

        public ICollectionView NewVariablesView => this.m_NewVariablesCollectionViewSource.View;

        public ImportVariableAction SelectedAction { get; private set; }

        /// <summary>
        /// Clearing both collections first lets the same instance be reused for successive
        /// conflicts, so each view shows just the current pair. The context must be supplied here
        /// before the rename command runs, because it starts out null.
        /// </summary>
        public void Init(VariableViewModel foundExisting, VariableViewModel variableViewModelForComparison, string oldName, IVariableContext importedVariables)
        {
            this.Conflicts.Clear();
            this.Revisions.Clear();
            this.Conflicts.Add(foundExisting);
            this.Revisions.Add(variableViewModelForComparison);
            this.NewName = oldName;
            this.m_VariableContext = importedVariables;
        }

        public string NewName
        {
            get => this.m_NewName;
            set
            {
                this.m_NewName = value;
                this.NotifyPropertyChanged(nameof(this.NewName));
                // Re-queries the rename command so its button turns off while the name is null or
                // empty and turns back on once text is typed.
                this.ChangeNameCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ApplyToAllVariables
        {
            get => this.m_ApplyToAll;
            set
            {
                // Setting the same value returns early, so bindings get no redundant change
                // notification.
                if (this.m_ApplyToAll == value)
                {
                    return;
                }

                this.m_ApplyToAll = value;
                this.NotifyPropertyChanged(new PropertyChangedEventArgs(nameof(this.ApplyToAllVariables)));
            }
        }

        public DelegateCommand ChangeNameCommand { get; }

        public ObservableCollection<VariableViewModel> Conflicts { get; }

        public ObservableCollection<VariableViewModel> Revisions { get; }

        private void ChangeNameExecute()
        {
            this.SelectedAction = ImportVariableAction.Rename;
            // If no variable has a matching name, the typed name is free and the dialog closes at
            // once with Rename selected.
            if (this.m_VariableContext.Variables.FirstOrDefault(this.IsChangeNameDuplicate) == null)
            {
                this.RaiseCloseRequest(true);
                return;
            }

            // On a clash, the context suggests a unique name built from the typed one, and the
            // user is asked whether to take it.
            var availableName = this.m_VariableContext.CreateUniqueName(this.NewName);
            var text = Resources.RenameDialogTextBuilder(this.NewName, availableName);
            var yesNo = this.m_MessageBoxService.ShowYesNo(text, Resources.VariableRenameTitle, CustomDialogIcons.Exclamation);
            // Declining leaves the dialog open with the typed name and with SelectedAction already
            // set to Rename, so the user can edit the name or pick another action.
            if (yesNo != CustomDialogResults.Yes)
            {
                // ask again, do not apply accepted name
                return;
            }

            this.NewName = availableName;
            this.RaiseCloseRequest(true);
        }

        private bool ChangeNameCanExecute()
        {
            return !string.IsNullOrEmpty(this.NewName);
        }

        /// <summary>
        /// String equality here is ordinal and case-sensitive, so typing speed when Speed exists
        /// counts as a free name.
        /// </summary>
        private bool IsChangeNameDuplicate(VariableViewModel variable) => variable.Name == this.NewName;

        private void CancelExecute()
        {
            this.SelectedAction = ImportVariableAction.Cancel;
            // Cancel is the only action that closes with a false result.
            this.RaiseCloseRequest(false);
        }

        private void SkipExecute()
        {
            this.SelectedAction = ImportVariableAction.Skip;
            this.RaiseCloseRequest(true);
        }

        private void OverwriteExecute()
        {
            this.SelectedAction = ImportVariableAction.Overwrite;
            this.RaiseCloseRequest(true);
        }
    }
}
